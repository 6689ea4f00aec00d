/*
 * Writes received log messages to day log files, keeping one clsDayLog per user, session and
 * source combination plus one for raw packet dumps. LoggerServer creates it, calling WriteLine for
 * decoded packets and DumpLine for raw bytes. Day logs are created on first use and kept until
 * Dispose. Write failures go into a static counter shared by all instances, and only the first ten
 * are reported.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;
using DayLog;

namespace Logger
{
	public class LogFileWriter : System.IDisposable
	{
		#region Protected fields

		protected static readonly string undefinedSource = "NoSourceModule";
		protected static readonly string undefinedUser = "NoUser";

		protected Dictionary<string, clsDayLog> dayLogs;
		protected clsDayLog rawDayLog;

		protected static readonly string dumpFileId = "Dump";

		/// <summary>
		/// Read once when the type is initialized, so a later registry change does not move this
		/// process's files.
		/// </summary>
		protected static readonly string logFolder = Common.GetLogFileFolder();

		/// <summary>
		/// Shared by all instances; from the eleventh failure on, nothing more is reported.
		/// </summary>
		protected static long failedWriteLines = 0;
		protected static long maximumFails = 10;

		private bool disposed;

		#endregion
    
		#region Public methods

		public LogFileWriter()
		{
			Common.InitLogFolder();
			dayLogs = new Dictionary<string, clsDayLog>();
			// The dump log is kept outside dayLogs and named by the single-part prefix that ends
			// in "-Dump".
			rawDayLog = InitDayLog(Common.GetLogFilePrefix(dumpFileId));
			disposed = false;
		}

		~LogFileWriter()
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
				Common.LogDebugMessage("LogFileWriter.Dispose(" + disposing + ") ->");

				// If disposing equals true, dispose all managed
				// and unmanaged resources.
				if(disposing)
				{
					// Dispose managed resources.
					if(dayLogs != null)
					{
						Trace.WriteLine("Disposing " + dayLogs.Values.Count + " specific day logs...");

						foreach(clsDayLog dayLog in dayLogs.Values)
						{
							Trace.WriteLine("Disposing daylog" + dayLog.NameBody + "...");
							dayLog.Dispose();
						}

						dayLogs.Clear();
						dayLogs = null;
					}
					else
					{
						Trace.WriteLine("LogFileWriter.Dispose: day log set is NULL!");
					}

					if(rawDayLog != null)
					{
						rawDayLog.Dispose();
						rawDayLog = null;
					}
					else
					{
						Trace.WriteLine("LogFileWriter.Dispose: raw log is NULL!");
					}
				}			

				// Note disposing has been done.
				disposed = true;
			
				Common.LogDebugMessage("LogFileWriter.Dispose(" + disposing + ") <-");
			}
		}

		public void DumpLine(byte[] array)
		{
			// Each raw packet becomes one Base64 line, so binary data never breaks the line
			// structure of the dump file.
			rawDayLog.WriteLine(Convert.ToBase64String(array));
		}

		public static clsDayLog InitDayLog(string prefix)
		{
			clsDayLog dayLog = new clsDayLog();

			// Falls back to the temp folder when the log folder is missing, for example because
			// InitLogFolder could not create it.
			if(System.IO.Directory.Exists(logFolder))
			{
				dayLog.FilePath = logFolder;
			}
			else
			{
				dayLog.FilePath = System.IO.Path.GetTempPath();
			}

			dayLog.NameBody = prefix;
			dayLog.DaysToKeepFiles = 5;
			dayLog.TraceOutput = false;

			return dayLog;
		}

		public void WriteLine(LogMessagePacket lmp)
		{
			string messageSource = lmp.Source != null? lmp.Source : undefinedSource;
			int session = lmp.SessionId;
			string user = lmp.UserName != null? lmp.UserName : undefinedUser;

			string prefix = Common.GetLogFilePrefix(user, session, messageSource);
			
			clsDayLog dayLog = null;

			// The first message for a new prefix creates its day log, and later ones reuse it. A
			// null source or user has already become its fixed placeholder, and a missing session
			// id arrives as -1.
			if(!dayLogs.ContainsKey(prefix))
			{
				dayLog = InitDayLog(prefix);
				dayLogs.Add(prefix, dayLog);
			}
			else
			{
				dayLogs.TryGetValue(prefix, out dayLog);
			}

			bool successful = false;

			try
			{
				if(dayLog != null)
				{
					// Each line is the packet's ToString form, which holds only level and text;
					// user, session and source are carried by the choice of file.
					dayLog.WriteLine(lmp.ToString());
					successful = true;
				}
			}
			catch(Exception exc)
			{
				failedWriteLines++;

				if(failedWriteLines <= maximumFails)
				{
					Common.LogDebugMessage("LogFileWriter.WriteMessage failed. Details: " + exc.ToString());

					if(failedWriteLines == maximumFails)
					{
						Common.LogDebugMessage("LogFileWriter: FUTURE ERROR MESSAGES WILL BE SUPPRESSED. (1)");
					}
				}
				
				return;
			}

			if(!successful)
			{
				failedWriteLines++;

				if(failedWriteLines <= maximumFails)
				{
					Common.LogDebugMessage("LogFileWriter.WriteMessage failed for an unknown reason.");

					if(failedWriteLines == maximumFails)
					{
						Common.LogDebugMessage("LogFileWriter: FUTURE ERROR MESSAGES WILL BE SUPPRESSED. (2)");
					}
				}
			}
		}
		#endregion
	}
}
