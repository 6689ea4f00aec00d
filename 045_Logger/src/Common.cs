/*
 * Central settings and fallback diagnostics for the logger. It reads optional values from a fixed
 * key under HKEY_LOCAL_MACHINE and supplies a default whenever the key or a value is absent. It
 * also builds log file name prefixes from user, session and source, and writes emergency messages
 * to the trace output and to a daily file in the temp folder. Each getter reopens the registry on
 * every call, so the next call sees a changed value, but callers that cache a result in static
 * fields keep the old one. LogDebugMessage is how the client, server and file writer report their
 * own failures.
 */
using System;
using System.Net;
using Microsoft.Win32;
using System.IO;
using System.Diagnostics;
using System.Reflection;

namespace Logger
{
	public class Common
	{
		#region Public static fields

		/// <summary>
		/// Used by GetLoggerServerPort when the registry holds no port value.
		/// </summary>
		public static readonly int DefaultPort = 42551;
		public static readonly string LoggerRegistryPath = @"SOFTWARE\Pridelio\Shared Components\Logger";

		protected static readonly string initialDayLogPrefix = "Pridelio_Logger";

		public static readonly string TempFolder = System.IO.Path.GetTempPath();
		public static readonly string CommonFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);
		public static readonly string DefaultLogSubfolder = "Pridelio logs";
		/// <summary>
		/// The common application data folder plus two fixed subfolder names; it is the fallback of
		/// GetLogFileFolder, and InitLogFolder is what creates it.
		/// </summary>
		public static readonly string DefaultLogFolder = System.IO.Path.Combine(System.IO.Path.Combine(CommonFolder, "Pridelio"), DefaultLogSubfolder);

		public static readonly string TracePrefix = "LOGGER: ";

		// Registry key names.
		public static readonly string ClientIpAddressKey = "ClientIpAddress";
		public static readonly string ClientWritesToTraceKey = "ClientWritesToTrace";
		public static readonly string LogFolderKey = "Folder";
		public static readonly string LoggerEnabledKey = "LoggerEnabled";
		public static readonly string PortKey = "Port";
		public static readonly string ServerIpAddressKey = "ServerIpAddress";
		public static readonly string ServerWritesToTraceKey = "ServerWritesToTrace";
		public static readonly string UseDumpFileKey = "UseDumpFile";
		public static readonly string UseFileKey = "UseFile";

		#endregion

		#region Public static methods

		#region Getting registry values

		// Returns (read/write) registry access information about string/integer : value pairs in the Pridelio Logger section.
		private static bool GetRegistryValue(string keyName, out int retrievedValue)
		{
			// These are what the caller gets when the key or the value is missing, or when a
			// conversion fails.
			int i = -1;
			bool b = false;

			RegistryKey loggerRegistryKey = Registry.LocalMachine;

			try
			{
				RegistryKey loggerRegistrySubKey = loggerRegistryKey.OpenSubKey(LoggerRegistryPath);

				if(loggerRegistrySubKey != null)
				{
					// Get the return value of subkey keyName.
					Object keyValue = loggerRegistrySubKey.GetValue(keyName);
                    
					// Store keyValue in the output parameter if the GetValue method returns it.
					loggerRegistrySubKey.Close();

					if(keyValue != null)
					{
						try
						{
							// A DWORD value comes back boxed as int; other kinds, such as a string
							// "1", fall to Convert.ToInt32. A string like "abc" makes Convert
							// throw FormatException, which the outer catch logs, so i stays -1 and
							// the result is false.
							i = (int) keyValue;
						}
						catch(InvalidCastException)
						{
							i = Convert.ToInt32(keyValue);
						}
						finally
						{
							loggerRegistrySubKey.Close();
						}
				
						b = true;
					}
				}
			}
			catch(Exception e)
			{
				Trace.WriteLine("Exception in Logger.Common.GetStringRegistryValue: " + e.ToString());
			}

			loggerRegistryKey.Close();

			retrievedValue = i;
			return b;
		}

		// Returns (read/write) registry access information about string/string : value pairs in the Pridelio Logger section.
		private static bool GetRegistryValue(string keyName, out string retrievedValue)
		{
			string s = null;
			bool b = false;

			RegistryKey loggerRegistryKey = Registry.LocalMachine;

			try
			{
				RegistryKey loggerRegistrySubKey = loggerRegistryKey.OpenSubKey(LoggerRegistryPath);

				if(loggerRegistrySubKey != null)
				{
					// Get the return value of subkey keyName.
					Object keyValue = loggerRegistrySubKey.GetValue(keyName);
                    
					// Store keyValue in the output parameter if the GetValue method returns it.
					loggerRegistrySubKey.Close();

					if(keyValue != null)
					{
						// A non-string value, such as a DWORD, makes this cast throw; the outer
						// catch then leaves the output null and the result false.
						s = (string) keyValue;
				
						b = true;
					}
				}
			}
			catch(Exception e)
			{
				Trace.WriteLine("Exception in Logger.Common.GetStringRegistryValue: " + e.ToString());
			}

			loggerRegistryKey.Close();

			retrievedValue = s;
			return b;
		}

		public static bool GetLoggerDumpFileUsage()
		{
			int i;
			// Off unless a nonzero value is stored: a missing key gives false, 0 gives false, 1
			// gives true.
			return GetRegistryValue(UseDumpFileKey, out i) && (i != 0);
		}

		public static bool GetLoggerUsage()
		{
			int i;				// i == 0: logging disabled; no registry value: logging enabled (the default).
			return !GetRegistryValue(LoggerEnabledKey, out i) || (i != 0);
		}


		public static bool GetLoggerFileUsage()
		{
			int i;
			return !GetRegistryValue(UseFileKey, out i) || (i != 0);		// Use log file by default
		}

		public static string GetLogFilePrefix(string messageSource)
		{
			// Example: source "My:App" gives the fixed prefix followed by "-My_App", since ':' is
			// not allowed in file names.
			return initialDayLogPrefix + "-" + ToFileNamePart(messageSource);
		}

		public static string GetLogFilePrefix(string userName, int session, string messageSource)
		{
			// Example: user "user1", session 2 and source "App" give the fixed prefix plus
			// "-user1-2-App". A null part becomes empty here, leaving two adjacent dashes.
			return initialDayLogPrefix + "-" + ToFileNamePart(userName) + "-" +
				session.ToString() + "-" + ToFileNamePart(messageSource);
		}

		// Replaces characters that are not allowed in a file name, so that a name part stays a single file name.
		private static string ToFileNamePart(string s)
		{
			if(s == null)
			{
				return s;
			}

			foreach(char c in Path.GetInvalidFileNameChars())
			{
				s = s.Replace(c, '_');
			}

			return s;
		}

		public static string GetDayLogFileName(string messageSource)
		{
			return DayLog.clsDayLog.GenerateLogFileName(GetLogFilePrefix(messageSource));

		}

		public static string GetDayLogFileName(string userName, int session, string messageSource)
		{
			return DayLog.clsDayLog.GenerateLogFileName(GetLogFilePrefix(userName, session, messageSource));
		}

		public static bool GetLoggerClientTraceUsage()
		{
			int i;
			return GetRegistryValue(ClientWritesToTraceKey, out i) && (i != 0);
		}

		public static bool GetLoggerServerTraceUsage()
		{
			int i;
			return GetRegistryValue(ServerWritesToTraceKey, out i) && (i != 0);
		}


		/// <summary>
		/// Always loopback, whatever the registry holds, so the default constructors of both client
		/// and server get the local address.
		/// </summary>
		public static System.Net.IPAddress GetLoggerServerIpAddress()
		{
			// Default IP address to local host.
			System.Net.IPAddress nipa = System.Net.IPAddress.Loopback;

			return nipa;
		}


		public static System.Net.IPAddress GetLoggerClientIpAddress()
		{
			// Default IP address to local host.
			System.Net.IPAddress nipa = System.Net.IPAddress.Loopback;

			return nipa;
		}

		public static string GetLogFileFolder()
		{
			// No folder specified by registry. => Default to the default log folder.
			string folder = DefaultLogFolder;

			string s;

			// A missing, unreadable or non-string value leaves the default folder in place.
			if(GetRegistryValue(LogFolderKey, out s) && s != null)
			{
				folder = s;
			}

			return folder;
		}

		public static string GetSystemLogFileFolder()
		{
			return GetLogFileFolder();
		}

		public static int GetLoggerServerPort()
		{
			int p = DefaultPort;
			int i;

			// Any stored integer replaces the default as it is; for example, a stored 0 is
			// returned as 0.
			if(GetRegistryValue(PortKey, out i))
			{
				p = i;
			}

			return p;
		}


		#endregion

		#region Logging misc

		public static void InitLogFolder()
		{
			// Create log folder if it does not exist.
			if(!System.IO.Directory.Exists(GetLogFileFolder()))
			{
				Trace.WriteLine("Folder " + GetLogFileFolder() + " does not exist. Creating...");

				try
				{
					System.IO.Directory.CreateDirectory(GetLogFileFolder());					
					Trace.WriteLine("Folder " + GetLogFileFolder() + " created.");
				}
				catch(Exception exc)
				{
					// Failure is reported through LogDebugMessage, which writes to the temp folder
					// rather than to the folder that could not be created.
					LogDebugMessage("Folder creation failed. Details: " + exc.ToString());
				}
			}
		}

		// To allow Logger clients to dump debug messages without using a registry-controlled Logger client subinstance.
		public static void LogDebugMessage(string errorMessage)
		{
			// Trace output comes first, so the message is seen even if the file below cannot be
			// opened.
			Trace.WriteLine(TracePrefix + errorMessage);

			System.IO.FileStream stream = null;
			System.IO.StreamWriter streamWriter = null;

			try
			{
				try
				{
					DateTime dateTime = DateTime.Now;

					string logFilePrefix = initialDayLogPrefix + "_";
					const string logFileSuffix = ".log";
					// A daily name from the local date, with month and day padded to two digits:
					// month 3 and day 5 give "0305" after the year, then ".log". All messages of
					// one day share one file.
					string logFileName = logFilePrefix + dateTime.Year.ToString() + ((dateTime.Month >= 10) ? dateTime.Month.ToString() : "0" + dateTime.Month.ToString()) +((dateTime.Day >= 10) ? dateTime.Day.ToString() : "0" + dateTime.Day.ToString()) + logFileSuffix;
					// Append mode adds to that day's file; FileShare.ReadWrite lets other writers
					// open it at the same time.
					stream = System.IO.File.Open(System.IO.Path.Combine(TempFolder, logFileName), FileMode.Append, System.IO.FileAccess.Write, System.IO.FileShare.ReadWrite);
					streamWriter = new System.IO.StreamWriter(stream);

					string assemblyName = null;

					try
					{
						// GetEntryAssembly can return null; the resulting NullReferenceException
						// is swallowed and the line then shows "[Unknown assembly]".
						assemblyName = System.Reflection.Assembly.GetEntryAssembly().GetName().Name;
					}
					catch(NullReferenceException)
					{
					}

					// Perform logging.
					streamWriter.WriteLine(DateTime.Now.ToString() + " " + ((assemblyName != null) ? assemblyName : "[Unknown assembly]") + ": " + ((errorMessage != null) ? errorMessage : "[null error message]"));
				}
				catch(NullReferenceException nullException)
				{
					Trace.WriteLine(TracePrefix + "Common.LogDebugMessage failed. Details: " + nullException.ToString());

					if(stream == null)
					{
						Trace.WriteLine(TracePrefix + "FileStream object is null.");
					}

					if(streamWriter == null)
					{
						Trace.WriteLine(TracePrefix + "StreamWriter object is null.");
					}
				}
			
			
				// The writer is flushed before the stream so buffered text reaches the file, then
				// both are closed.
				if(streamWriter != null)
				{
					streamWriter.Flush();
				}

				if(stream != null)
				{
					stream.Flush();
				}

				if(streamWriter != null)
				{
				  streamWriter.Close();
				}

				if(stream != null)
				{
				  stream.Close();
				}
			
			}
			catch(Exception exc)
			{
				Trace.WriteLine(TracePrefix + "Common.LogDebugMessage failed. Details: " + exc.ToString());
			}
		}

		#endregion

		#endregion
	}
}
