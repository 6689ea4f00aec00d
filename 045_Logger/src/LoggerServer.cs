/*
 * Receives logger packets, decodes them and passes each message on. LoggerUdpServer raises
 * PacketReceived with raw bytes, and the handler may dump them in Base64, then decodes a
 * LogMessagePacket. It may also write the message to a day log file and the trace, then raises
 * LogPacketReceived for subscribers. The switches come from the registry at construction and can
 * be changed through the properties. The enabled flag is read once per process; when it is off, no
 * UDP server or file writer exists, and Start, Stop and the handler return at once.
 */
using System;

using System.Net;
using System.Diagnostics;

namespace Logger
{
	public class LoggerServer : System.IDisposable
	{
		#region Public events

		public event EventHandler<LogPacketEventArgs> LogPacketReceived;

		#endregion

		#region Protected fields

		protected static bool enabled = Common.GetLoggerUsage();

		protected LoggerUdpServer loggerUdpServer;
		protected LogFileWriter logFileWriter;
		
		
		/// <summary>
		/// Static counters shared by all servers; each allows ten reported failures before going
		/// silent.
		/// </summary>
		protected static long failedToReceivePacket = 0;
		protected static long failedToDeserializePacket = 0;
		protected static long maximumFails = 10;

		protected int packetsReceived;
		protected bool useDumpFile;
		protected bool useFile;
		protected bool useTrace;

		private bool disposed;

		#endregion

		#region Public properties

		/// <summary>
		/// These switches are read for each packet, so a change applies from the next one; with
		/// logging disabled no file writer exists, and UseFile has no effect.
		/// </summary>
		public bool UseDumpFile
		{
			get { return useDumpFile; }
			set { useDumpFile = value;}
		}
		public bool UseFile
		{
			get { return useFile; }
			set { useFile = value; }
		}

		public bool UseTrace
		{
			get { return useTrace; }
			set { useTrace = value; }
		}
		#endregion

		#region Constructors

		public LoggerServer()
		{
			disposed = false;
			Construct( Common.GetLoggerClientIpAddress(), Common.GetLoggerServerPort() );
		}

		public LoggerServer(System.Net.IPAddress clientIpAddress, int port)
		{
			disposed = false;
			Construct(clientIpAddress, port);
		}
		#endregion

		#region Destructors

		~LoggerServer()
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
				Common.LogDebugMessage("LoggerServer.Dispose ->");
				
				// If disposing equals true, dispose all managed
				// and unmanaged resources.
				if(disposing)
				{
					// Dispose managed resources.
					if(loggerUdpServer != null)
					{
						// Unsubscribing first keeps later PacketReceived events from reaching this
						// instance while it is being disposed.
						loggerUdpServer.PacketReceived -= new EventHandler<PacketEventArgs>(loggerUdp_PacketReceived);
						loggerUdpServer.Dispose();
					}

					if(logFileWriter != null)
					{
						logFileWriter.Dispose();
					}
				}

				// Note disposing has been done.
				disposed = true;

				Common.LogDebugMessage("LoggerServer.Dispose <-");
			}
		}
		#endregion

		#region Protected methods

		private void Construct(System.Net.IPAddress clientIpAddress, int port)
		{
			try
			{
				useDumpFile = Common.GetLoggerDumpFileUsage();
				useFile = Common.GetLoggerFileUsage();
				useTrace = Common.GetLoggerServerTraceUsage();
				packetsReceived = 0;

				if(enabled)
				{
					loggerUdpServer = new LoggerUdpServer(clientIpAddress, port);
					loggerUdpServer.PacketReceived += new EventHandler<PacketEventArgs>(loggerUdp_PacketReceived);
					logFileWriter = new LogFileWriter();
				}
				else
				{
					Common.LogDebugMessage("Logging is disabled.");
				}
			}
			catch(Exception e)
			{
				Common.LogDebugMessage("Creating a logger server failed. Details: " + e.ToString());
			}
		}

		protected virtual void OnLogPacketReceived(LogPacketEventArgs e)
		{
			// Copying the delegate to a local keeps a concurrent unsubscribe from making it null
			// between the check and the call.
			EventHandler<LogPacketEventArgs> handler = LogPacketReceived;
			if(handler != null)
				handler(this, e);
		}

		#endregion

		#region Public methods

		public void Start()
		{
			if(!enabled)
			{
				return;
			}

			Common.LogDebugMessage("Logger server starting...");

			try
			{
				if(loggerUdpServer != null)
				{
				 loggerUdpServer.Start();
				 Common.LogDebugMessage("Logger server started.");
				}
			}
			catch(Exception exc)
			{
				Common.LogDebugMessage("LoggerServer.Start failed. Details: " + exc.ToString());
			}
		}

		public void Stop()
		{

			if(!enabled)
			{
				return;
			}

			Common.LogDebugMessage("Logger server stopping...");

			try
			{
				if(loggerUdpServer != null)
				{
					loggerUdpServer.Stop();
					Common.LogDebugMessage("Logger server stopped.");
				}
			}
			catch(Exception exc)
			{
				Common.LogDebugMessage("LoggerServer.Stop failed. Details: " + exc.ToString());
			}
		}

		private void loggerUdp_PacketReceived(object sender, PacketEventArgs e)
		{
			if(!enabled)
			{
				return;
			}

			try
			{
			  byte[] array = e.Packet;
			  // Counts every packet handed over, whether or not it decodes.
			  packetsReceived++;

				  // Dumping happens before decoding, so packets that fail to decode still appear
				  // in the dump file.
				  if(useDumpFile && logFileWriter != null)
				  {
					  logFileWriter.DumpLine(array);
				  }

				LogMessagePacket lmp = null;

				try
				{
					lmp = new LogMessagePacket();
					lmp.Deserialize(array);
				}
				catch(Exception)
				{
					failedToDeserializePacket++;

					if(failedToDeserializePacket <= maximumFails)
					{
						// The Base64 text is cut to 1000 characters, about 750 bytes of packet, to
						// bound the size of one debug entry.
						string packetContents = Convert.ToBase64String(array);

						const int maximumLength = 1000;

						if(packetContents.Length > maximumLength)
						{
							Common.LogDebugMessage("Deserialization failed for the following packet [TRUNCATED]: " + packetContents.Substring(0, maximumLength));
						}
						else
						{
							Common.LogDebugMessage("Deserialization failed for the following packet: " + packetContents);
						}

						if(failedToDeserializePacket == maximumFails)
						{
							Common.LogDebugMessage("LoggerServer: FUTURE PACKET DUMPS WILL BE SUPPRESSED.");
						}
					}

					// Rethrowing sends the failure on to the outer catch, so one bad packet raises
					// both counters, and nothing is written or raised for it.
					throw;
				}

				if(useFile && logFileWriter != null)
				{
					logFileWriter.WriteLine(lmp);
				}

				if(useTrace)
				{
					Trace.WriteLine(lmp.ToString());
				}

				// Subscriber exceptions are caught by the outer handler and counted as receive
				// failures, so they do not reach the UDP server.
				LogPacketEventArgs logPacketArgs = new LogPacketEventArgs(e.SenderId, lmp);
				OnLogPacketReceived(logPacketArgs);
			}
			catch(Exception exc)
			{
				failedToReceivePacket++;

				if(failedToReceivePacket <= maximumFails)
				{
					Common.LogDebugMessage("Exception in LoggerServer.PacketReceived: " + exc.ToString());

					if(failedToReceivePacket == maximumFails)
					{
						Common.LogDebugMessage("LoggerServer: FUTURE ERROR MESSAGES WILL BE SUPPRESSED.");
					}
				}
			}
		}


		#endregion
	}
}
