/*
 * Holds a stream server's data as hashtables keyed by property, with one table per stream and per
 * file. Lookups return the first stream or file table whose property equals a given value. Both
 * lookups share one linear search over their array. A set of exception types for streaming errors
 * follows in its own namespace.
 */
using System;
using System.Collections;

using EvbeVel;

namespace EvbeVel
{
	[Serializable]
	public class StreamerServer
	{
		public Hashtable Server;
		public Hashtable[] Streams;
		public Hashtable[] Files;
		public string[] Sources;

		public Hashtable GetStreamByProperty(Streamer.Properties a_Type, Object a_Value)
		{
			return _GetByProperty(Streams, a_Type, a_Value);
		}
		public Hashtable GetFileByProperty(Streamer.Properties a_Type, Object a_Value)
		{
			return _GetByProperty(Files, a_Type, a_Value);
		}

		/// <summary>
		/// Scans the tables in order and returns the first whose entry for a_Type is non-null and
		/// Equals a_Value, or null when none matches. The comparison uses the stored value's
		/// Equals, so a stored boxed int 5 matches another boxed int 5 but not a long 5.
		/// </summary>
		private Hashtable _GetByProperty(Hashtable[] a_Tables, Streamer.Properties a_Type, Object a_Value)
		{
			for (int i = 0; i < a_Tables.Length; i++)
			{
				if (a_Tables[i][a_Type] != null && a_Tables[i][a_Type].Equals(a_Value)) 
				{				
					return a_Tables[i];
				}
			}
			return null;
		}
	}
}


namespace Streamer.Exceptions
{
	/// <summary>
	/// The exception types below carry no message or data beyond their type, except
	/// NoSuchPropertyException.
	/// </summary>
	public class UnknownException:Exception
	{
		public UnknownException():base()
		{
		}
	}
	public class RunInitFirstException:Exception
	{
		public RunInitFirstException():base()
		{
		}
	}
	public class CommandUnknownException:Exception
	{
		public CommandUnknownException():base()
		{
		}
	}
	public class InetException:Exception
	{
		public InetException():base()
		{
		}
	}
	public class NullPointerException:Exception
	{
		public NullPointerException():base()
		{
		}	
	}
	public class NoSuchPropertyException:Exception
	{
		/// <summary>
		/// Records which property the failing request named.
		/// </summary>
		public Properties Property;
		public NoSuchPropertyException(Properties a_Property):base()
		{
			this.Property = a_Property;
		}
	}
	public class CannotSetThisPropertyException:Exception
	{
		public CannotSetThisPropertyException():base()
		{
		}
	}
	public class CannotGetThisPropertyException:Exception
	{
		public CannotGetThisPropertyException():base()
		{
		}
	}
	public class UsernameOrPasswordNotSetException:Exception
	{
		public UsernameOrPasswordNotSetException():base()
		{
		}
	}
	public class LoginException:Exception
	{
		public LoginException():base()
		{
		}
	}
	public class SourceReservedException:Exception
	{
		public SourceReservedException():base()
		{
		}
	}
	public class FileExistsException:Exception
	{
		public FileExistsException():base()
		{
		}
	}
	public class FileDoesNotExistException:Exception
	{
		public FileDoesNotExistException():base()
		{
		}
	}
	public class NoSuchStreamException:Exception
	{
		public NoSuchStreamException():base()
		{
		}
	}
	public class StreamNotCompleteException:Exception
	{
		public StreamNotCompleteException():base()
		{
		}
	}
}
