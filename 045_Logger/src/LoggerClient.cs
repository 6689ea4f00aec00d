/*
 * Sends log messages to a logger server over UDP. Each WriteLine overload picks a source name,
 * builds a LogMessagePacket with level, text, user and session, serializes it and hands the bytes
 * to LoggerUdpClient. The static Log instance is a ready client on the default address and port.
 * Whether logging is on is read from the registry once per process; when it is off, no UDP client
 * is made and every write returns at once. Failures are caught here, and the first ten are
 * reported through LogDebugMessage.
 */
using System;

using System.Reflection;
using System.Net;
using System.IO;
using System.Diagnostics;

namespace Logger
{
	public class LoggerClient : System.IDisposable
	{
		#region Protected fields

		/// <summary>
		/// Read once at type initialization, so a later registry change is not seen by this
		/// process.
		/// </summary>
		protected static bool enabled = Common.GetLoggerUsage();
		protected static long failedWriteLines = 0;
		protected static long maximumFails = 10;
		protected LoggerUdpClient loggerUdpClient;
		protected bool useTrace;
		protected int sessionId = -1;
		protected string userName = "";

		private bool disposed;

		#endregion

		#region Statics

		/// <summary>
		/// Must stay below the static fields above: static initializers run in textual order, and
		/// this constructor reads enabled.
		/// </summary>
		public static LoggerClient Log = new LoggerClient();

		#endregion

		#region Constructors

		public LoggerClient()
		{
			disposed = false;
			Construct(Common.GetLoggerServerIpAddress(), Common.GetLoggerServerPort());
		}

		public LoggerClient(System.Net.IPAddress serverIpAddress, int port)
		{
			disposed = false;
			Construct(serverIpAddress, port);
		}
		#endregion

		#region Destructors

		~LoggerClient()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			// This object will be cleaned up by the Dispose method.
			// Therefore, you should call GC.SupressFinalize to
			// take this object off the finalization queue 
			// and prevent finalization code for this object
			// from executing a second time.
			GC.SuppressFinalize(this);
		}

		private void Dispose(bool disposing)
		{
			// Check to see if Dispose has already been called.
			if(!disposed)
			{
				Common.LogDebugMessage("LoggerClient.Dispose ->");
				
				// If disposing equals true, dispose all managed
				// and unmanaged resources.
				if(disposing)
				{
					// Dispose managed resources.
					if(loggerUdpClient != null)
					{
						loggerUdpClient.Dispose();
						loggerUdpClient = null;
					}
				}

				// Note disposing has been done.
				disposed = true;

				Common.LogDebugMessage("LoggerClient.Dispose <-");
			}
		}
		#endregion

		#region Protected methods

		private void Construct(System.Net.IPAddress serverIpAddress, int port)
		{
			try
			{
				useTrace = Common.GetLoggerClientTraceUsage();

				userName = Environment.UserName;
				sessionId = System.Diagnostics.Process.GetCurrentProcess().SessionId;

				// Any exception here leaves loggerUdpClient null; WriteLine then still builds
				// packets but sends nothing.
				if(enabled)
				{
					loggerUdpClient = new LoggerUdpClient(serverIpAddress, port);
				}
				else
				{
					Common.LogDebugMessage("Logging is disabled.");
				}
			}
			catch(Exception e)
			{
				Common.LogDebugMessage("LoggerClient.ctor failed. Details: " + e.ToString());
			}
		}

		protected static string GetCurrentAssembly()
		{
			Assembly entryAssembly = Assembly.GetEntryAssembly();
			// GetEntryAssembly can return null, for instance when called from unmanaged code; the
			// fixed name "DefaultLog" is used then.
			return entryAssembly != null ? entryAssembly.GetName().Name : "DefaultLog";
		}

		protected static string GetAssembly(System.Type t)
		{
			return Assembly.GetAssembly(t).GetName().Name;
		}
		#endregion

		#region Public methods

		public void LogError(string text)
		{
			WriteLine(MessageLevel.Error, text);
		}

		public void LogError(System.Type t, string text)
		{
			WriteLine(MessageLevel.Error, t, text);
		}

		public void LogError(string source, string text)
		{
			WriteLine(MessageLevel.Error, source, text);
		}

		public void LogWarning(string text)
		{
			WriteLine(MessageLevel.Warning, text);
		}

		public void LogWarning(System.Type t, string text)
		{
			WriteLine(MessageLevel.Warning, t, text);
		}

		public void LogWarning(string source, string text)
		{
			WriteLine(MessageLevel.Warning, source, text);
		}

		public void LogInformation(string text)
		{
			WriteLine(MessageLevel.Information, text);
		}

		public void LogInformation(System.Type t, string text)
		{
			WriteLine(MessageLevel.Information, t, text);
		}

		public void LogInformation(string source, string text)
		{
			WriteLine(MessageLevel.Information, source, text);
		}

		public void WriteLine(string text)
		{
			// Uses the fixed source "DefaultLog" rather than the entry assembly name that the
			// level-only overload looks up.
			WriteLine(MessageLevel.Undefined, "DefaultLog", text);
		}

		public void WriteLine(MessageLevel messageLevel, string text)
		{
			WriteLine(messageLevel, GetCurrentAssembly(), text);
		}

		public void WriteLine(MessageLevel messageLevel, System.Type t, string text)
		{
			WriteLine(messageLevel, GetAssembly(t), text);
		}

		public void WriteLine(MessageLevel messageLevel, string source, string text)
		{
			if(!enabled)
			{
				return;
			}

			if(useTrace)
			{
				// The trace line, such as "LOGGER: App | Error | text", is written even if sending
				// fails later.
				Trace.WriteLine(Common.TracePrefix + source + " | " + messageLevel + " | " + text);
			}

			try
			{
				// CreatePacketForSending already sets the sequence number and timestamp; the other
				// fields are filled in here.
				LogMessagePacket lmp = LogMessagePacket.CreatePacketForSending();
				lmp.ContentType = MessageContentType.Text;
				lmp.Source = source;
				lmp.Level = messageLevel;
				lmp.SessionId = sessionId;
				lmp.Text = text;
				lmp.UserName = userName;

				MemoryStream ms = new MemoryStream();
				BinaryWriter br = new BinaryWriter(ms);
				lmp.Serialize(br);
				br.Flush();
				ms.Flush();
				byte[] array = ms.ToArray();
				br.Close();
				ms.Close();

				if(loggerUdpClient != null)
				{
					loggerUdpClient.Send(array, array.Length);
				}
			}
			catch(Exception e)
			{
				failedWriteLines++;

				// The counter is shared by all clients: failures 1 to 10 are logged, the tenth
				// together with the suppression notice, and later ones silently dropped.
				if(failedWriteLines <= maximumFails)
				{
					Common.LogDebugMessage("LoggerClient.WriteLine failed. Details: " + e.ToString());

					if(failedWriteLines == maximumFails)
					{
						Common.LogDebugMessage("LoggerClient: FUTURE ERROR MESSAGES WILL BE SUPPRESSED.");
					}
				}
			}
		}
		#endregion
	}
}
