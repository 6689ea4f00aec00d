/*
 * Provides lazily created objects for the application, computer, user and web-service group
 * through static properties of ProjectAccessors. Each property reads from its own InstanceCache,
 * which makes the object on first read and hands back the stored one afterwards. Separately,
 * Parser rewrites a string by replacing each marker-delimited name with the value of the
 * environment variable of that name.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using EnvironmentVariableParser;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace MyServices
{
	[StandardModule, HideModuleName, GeneratedCode("MyTemplate", "8.0.0.0")]
	internal sealed class ProjectAccessors
	{
		/// <summary>
		/// The caches are static, so each type has one cache for the whole program, and the cache's
		/// ContextValue decides which stored instance a read sees.
		/// </summary>
		private static readonly InstanceCache<global::AppShell.ComputerHost> computerCache = new InstanceCache<global::AppShell.ComputerHost>();
		private static readonly InstanceCache<global::AppShell.ApplicationHost> applicationCache = new InstanceCache<global::AppShell.ApplicationHost>();
		private static readonly InstanceCache<Microsoft.VisualBasic.ApplicationServices.User> userCache = new InstanceCache<Microsoft.VisualBasic.ApplicationServices.User>();
		private static readonly InstanceCache<WebServicesGroup> webServicesCache = new InstanceCache<WebServicesGroup>();

		[HelpKeyword("My.Computer")]
		internal static global::AppShell.ComputerHost Computer
		{
			[DebuggerHidden]
			get
			{
				return ProjectAccessors.computerCache.GetInstance;
			}
		}

		[HelpKeyword("My.Application")]
		internal static global::AppShell.ApplicationHost Application
		{
			[DebuggerHidden]
			get
			{
				return ProjectAccessors.applicationCache.GetInstance;
			}
		}

		[HelpKeyword("My.User")]
		internal static Microsoft.VisualBasic.ApplicationServices.User User
		{
			[DebuggerHidden]
			get
			{
				return ProjectAccessors.userCache.GetInstance;
			}
		}

		[HelpKeyword("My.WebServices")]
		internal static WebServicesGroup WebServices
		{
			[DebuggerHidden]
			get
			{
				return ProjectAccessors.webServicesCache.GetInstance;
			}
		}

		[MyGroupCollection("System.Web.Services.Protocols.SoapHttpClientProtocol", "Create__Instance__", "Dispose__Instance__", ""), EditorBrowsable(EditorBrowsableState.Never)]
		internal sealed class WebServicesGroup
		{
			[DebuggerHidden, EditorBrowsable(EditorBrowsableState.Never)]
			public override bool Equals(object o)
			{
				return base.Equals(RuntimeHelpers.GetObjectValue(o));
			}

			[DebuggerHidden, EditorBrowsable(EditorBrowsableState.Never)]
			public override int GetHashCode()
			{
				return base.GetHashCode();
			}

			[DebuggerHidden, EditorBrowsable(EditorBrowsableState.Never)]
			internal Type GetWrappedType()
			{
				return typeof(WebServicesGroup);
			}

			[DebuggerHidden, EditorBrowsable(EditorBrowsableState.Never)]
			public override string ToString()
			{
				return base.ToString();
			}
			/// <summary>
			/// Returns the passed instance when it is set and creates one only when it is null, so
			/// repeated calls with the same field reuse one object.
			/// </summary>
			[DebuggerHidden]
			private static T Create__Instance__<T>(T instance)
				where T : new()
			{
				if (instance == null) {
					return Activator.CreateInstance<T>();
				}
				return instance;
			}

			/// <summary>
			/// Clears the caller's field through the ref parameter; nothing is called on the object
			/// itself.
			/// </summary>
			[DebuggerHidden]
			private void Dispose__Instance__<T>(ref T instance)
			{
				instance = default(T);
			}

			[DebuggerHidden, EditorBrowsable(EditorBrowsableState.Never)]
			public WebServicesGroup()
			{
			}
		}

		[ComVisible(false), EditorBrowsable(EditorBrowsableState.Never)]
		internal sealed class InstanceCache<T> where T : new()
		{
			private readonly Microsoft.VisualBasic.MyServices.Internal.ContextValue<T> context;
			internal T GetInstance
			{
				[DebuggerHidden]
				get
				{
					// The value is read from the context store; on null a new object is made with
					// the parameterless constructor the new() constraint guarantees, and it is
					// stored so later reads from the same context return that same object.
					T t = this.context.Value;
					if (t == null) {
						t = Activator.CreateInstance<T>();
						this.context.Value = t;
					}
					return t;
				}
			}

			[DebuggerHidden, EditorBrowsable(EditorBrowsableState.Never)]
			public InstanceCache()
			{
				this.context = new Microsoft.VisualBasic.MyServices.Internal.ContextValue<T>();
			}
		}
	}
}
namespace EnvironmentVariableParser
{
	public class Parser
	{
		public Parser()
		{
		}

		public string SubstituteEnvironmentVariables(string text)
		{
			// The character from code point 37 serves as both the opening and the closing marker
			// of a name.
			char cP = Conversions.ToChar(char.ConvertFromUtf32(37));
			if (text == null) {
				return text;
			}
			bool noMarker;
			// With no marker anywhere the input is returned unchanged.
			noMarker = text.IndexOf(cP, 0, text.Length) == -1;
			if (noMarker) {
				return text;
			}
			int start = 0, open, close;
			// The loop runs only while an opening marker has a later closing one, so an unpaired
			// last marker stays in the output.
			while ((open = text.IndexOf(cP, start)) != -1 && (close = text.IndexOf(cP, open + 1)) != -1) {
				// With markers at index 2 and 6, this takes Substring(3, 3), the three characters
				// between them.
				string evariable = text.Substring(open + 1, close - open - 1);
				string evariablevalue;
				if (Environment.GetEnvironmentVariables().Contains(evariable)) {
					evariablevalue = Environment.GetEnvironmentVariable(evariable);
				}
				else {
					// An unknown name becomes empty, so the name and both markers vanish from the
					// result.
					evariablevalue = "";
				}
				text = text.Substring(0, open) + evariablevalue + text.Substring(close + 1);
				// Scanning resumes just after the inserted value, so markers inside the value are
				// not expanded again; a 5-character value inserted at index 2 resumes at 7.
				start = open + evariablevalue.Length;
			}
			return text;
		}
	}
}
