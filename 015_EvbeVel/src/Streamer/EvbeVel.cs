/*
 * Wraps a Hashtable of string settings supplied by the caller and defines the text constants those
 * settings use. Every read goes through GetProperty, which throws when a key is missing or its
 * value is not a string. Writes reject null, so no null value enters the table through this class.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;

namespace Streamer
{
	public class StreamerProperties
	{
		private Hashtable m_properties;

		/// <summary>
		/// Keeps the passed table itself, not a copy, so the caller's reference and the Hashtable
		/// property see every change.
		/// </summary>
		public StreamerProperties(Hashtable a_Properties)
		{
			m_properties = a_Properties;
		}

		public void GetProperty(Properties a_Property, ref string a_Value)
		{
			object obj = m_properties[a_Property];
			if (obj != null && obj.GetType().Equals(typeof(string)))
			{
				a_Value = obj as string;
			}
			else
			{
				throw new Exceptions.NoSuchPropertyException(a_Property);
			}
		}

		public string GetProperty(Properties a_Property)
		{
			string buff = null;
			GetProperty(a_Property, ref buff);
			return buff;
		}

		/// <summary>
		/// IndexerName exposes the indexer as Property to languages that call indexers by name. Get
		/// and set behave like GetProperty and SetProperty.
		/// </summary>
		[IndexerName("Property")]
		public string this[Properties prop]
		{
			get
			{
				string buff = null;
				GetProperty(prop, ref buff);
				return buff;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException();
				}
				m_properties[prop] = value;
			}
		}

		/// <summary>
		/// Turns only the missing-key exception into null; every other exception still propagates.
		/// </summary>
		public string TryGetProperty(Properties a_Property)
		{
			string buffer = null;
			try
			{
				GetProperty(a_Property, ref buffer);
			}
			catch (Exceptions.NoSuchPropertyException)
			{
				return null;
			}
			return buffer;
		}

		public void SetProperty(Properties a_Property, string a_Value)
		{
			if (a_Value == null)
			{
				throw new ArgumentNullException();
			}
			m_properties[a_Property] = a_Value;
		}

		public Hashtable Hashtable
		{
			get
			{
				return m_properties;
			}
		}
	}

	public partial class HttpTexts
	{
		public partial class Values
		{
			public partial class Source
			{
				public const string Live = "live";
				public const string Local = "local";
				public const string All = "all";
			}

			public partial class Config
			{
				public const string Show = "show";
			}

			public partial class Quality
			{
				public const string Best = "best";
			}

			public partial class Size
			{
				public const string D1 = "d1";
			}

			public partial class Deinterlace
			{
				public const string Scale = "scale";
				public const string X = "x";
			}

			public partial class Norm
			{
				public const string PAL = "pal";
			}

			public partial class Input
			{
				public const string SVideo1 = "svideo1";
			}
		}

		/// <summary>
		/// Each default returns one of the Values constants: for example, Source gives "live" and
		/// Norm gives "pal".
		/// </summary>
		public class DefaultValues
		{
			public static string Source
			{
				get
				{
					return HttpTexts.Values.Source.Live;
				}
			}

			public static string Confing
			{
				get
				{
					return HttpTexts.Values.Config.Show;
				}
			}

			public static string Quality
			{
				get
				{
					return HttpTexts.Values.Quality.Best;
				}
			}

			public static string Size
			{
				get
				{
					return HttpTexts.Values.Size.D1;
				}
			}

			public static string Deinterlace
			{
				get
				{
					return HttpTexts.Values.Deinterlace.Scale;
				}
			}

			public static string Norm
			{
				get
				{
					return HttpTexts.Values.Norm.PAL;
				}
			}

			public static string Input
			{
				get
				{
					return HttpTexts.Values.Input.SVideo1;
				}
			}
		}

		public class Properties
		{
		}

		public class Commands
		{
		}

		public class Templates
		{
			public const string ErrorLoginFailed = "Login failed";
		}
	}
}
