using System.ComponentModel;
using System.ComponentModel.Design;
using System.CodeDom.Compiler;
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace App.MyServices
{
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("MyTemplate", "8.0.0.0")]
	[global::Microsoft.VisualBasic.CompilerServices.StandardModuleAttribute(), global::Microsoft.VisualBasic.HideModuleNameAttribute()]
	static class AppProvider
	{
		private static readonly AppProvider.InstanceHolder<global::App.Host.ComputerHost> computerHolder = new AppProvider.InstanceHolder<global::App.Host.ComputerHost>();

		internal static global::App.Host.ComputerHost Computer
		{
			[DebuggerNonUserCode(), HelpKeyword("My.Computer")]
			get
			{
				return AppProvider.computerHolder.GetInstance;
			}
		}
		private static readonly AppProvider.InstanceHolder<global::App.Host.ApplicationHost> applicationHolder = new AppProvider.InstanceHolder<global::App.Host.ApplicationHost>();

		internal static global::App.Host.ApplicationHost Application
		{
			[DebuggerNonUserCode(), HelpKeyword("My.Application")]
			get
			{
				return AppProvider.applicationHolder.GetInstance;
			}
		}
		private static readonly AppProvider.InstanceHolder<global::Microsoft.VisualBasic.ApplicationServices.User> userHolder = new AppProvider.InstanceHolder<Microsoft.VisualBasic.ApplicationServices.User>();

		internal static Microsoft.VisualBasic.ApplicationServices.User User
		{
			[DebuggerNonUserCode(), HelpKeyword("My.User")]
			get
			{
				return AppProvider.userHolder.GetInstance;
			}
		}
		private static readonly AppProvider.InstanceHolder<AppProvider.WebServicesHolder> webServicesHolder = new AppProvider.InstanceHolder<AppProvider.WebServicesHolder>();

		internal static AppProvider.WebServicesHolder WebServices
		{
			[DebuggerNonUserCode(), HelpKeyword("My.WebServices")]
			get
			{
				return AppProvider.webServicesHolder.GetInstance;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[MyGroupCollection("System.Web.Services.Protocols.SoapHttpClientProtocol", "Create__Instance__", "Dispose__Instance__", "")]
		internal sealed class WebServicesHolder
		{
			[DebuggerNonUserCode()]
			[EditorBrowsable(EditorBrowsableState.Never)]
			public override bool Equals(object o)
			{
				return base.Equals(RuntimeHelpers.GetObjectValue(o));
			}

			[DebuggerNonUserCode()]
			[EditorBrowsable(EditorBrowsableState.Never)]
			public override int GetHashCode()
			{
				return base.GetHashCode();
			}

			[DebuggerNonUserCode()]
			[EditorBrowsable(EditorBrowsableState.Never)]
			internal Type HolderType()
			{
				return typeof(AppProvider.WebServicesHolder);
			}

			[DebuggerNonUserCode()]
			[EditorBrowsable(EditorBrowsableState.Never)]
			public override string ToString()
			{
				return base.ToString();
			}

			[DebuggerHidden()]
			[DebuggerStepThrough()]
			private static T Create__Instance__<T>(T instance) where T : new()
			{
				if (object.ReferenceEquals((object) instance, null))
				{
					return new T();
				}
				else
				{
					return instance;
				}
			}

			[DebuggerHidden()]
			[DebuggerStepThrough()]
			private void Dispose__Instance__<T>(ref T instance)
			{
				instance = default(T);
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			[DebuggerNonUserCode()]
			public WebServicesHolder()
				: base()
			{
			}
		} // End of Class WebServices

		[Microsoft.VisualBasic.CompilerServices.DesignerGenerated()][global::System.Runtime.InteropServices.ComVisible(false)]
		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
		internal sealed class InstanceHolder<T> where T:new()
		{
			private readonly Microsoft.VisualBasic.MyServices.Internal.ContextValue<T> contextValue;
			internal T GetInstance
			{
				[DebuggerHidden()]
				get
				{
					T Value = contextValue.Value;
					if (object.ReferenceEquals((object) Value, null))
					{
						Value = Activator.CreateInstance<T>();
						contextValue.Value = Value;
					}
					return Value;
				}
			}
			
			[EditorBrowsable(EditorBrowsableState.Never)]
			[DebuggerNonUserCode()]
			public InstanceHolder()
			: base()
			{
				contextValue = new Microsoft.VisualBasic.MyServices.Internal.ContextValue<T>();
			}
		}

	}
    
} // End of Namespace
