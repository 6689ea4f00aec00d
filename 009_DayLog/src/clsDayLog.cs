using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Globalization;
using System.Diagnostics;
using Microsoft.VisualBasic.CompilerServices;

namespace DayLog
{

	/// <summary>
	/// STANDARD DAILY LOG
	/// 
	/// --------- USAGE -----------
	/// 
	///    If you want to specify the file that the log will get written to, set FilePath
	///      and NameBody before making the first WriteLine() call.
	///      
	///    To log something, call the WriteLine method with a string that you
	///      wish to be part of the log file.  Numerous versions are available so you can
	///      events to be written to the log via simple calls to WriteLine().
	/// 
	///    Be sure to call the Dispose() method when you are finished using the DayLog.
	///      Dispose() deletes old logs and closes the files used within DayLog.
	///
	/// </summary>
	public class clsDayLog : IDisposable
	{



		private bool disposedValue;



		public enum LOG_ENTRYTYPE {
			LOGBIT_NONE = 0,
			LOGBIT_USER_ACTION = 1,			// User has done something
			LOGBIT_ERROR = 10,			// SERIOUS errors
			LOGBIT_WARNING = 11,		// Warnings
			LOGBIT_INFO = 12,			// Informational messages
			LOGBIT_COMM_STATS = 18,		// Stores communications between apps (uses 18-20 below)
			LOGBIT_COMM_FAILURE = 19,
			LOGBIT_COMM_DATATRANSMIT = 20,
			LOGBIT_DB_STATS = 25,		// Stores message related to database operations (uses 25-27 below)
			LOGBIT_DB_QUERY = 26,
			LOGBIT_DB_FAILURE = 27,
			LOGBIT_INTERNAL_INFO = 30   // Debug log entries that are not go to production software
		}

		// GENERAL PUBLIC SETTINGS
		private FileStream loStream;
		private StreamWriter loWriter;
		private string sDirectory;
		private string sFileNameBody;
		private string sFileNamePath;
		private string sTraceOutputPrefix;
		private int lDaysToKeepFiles;  // Delete logs older than this
		private int lLogMaxLineLen;    // Only log the first lLogMaxLineLen characters in log
		private DateTime oCreateDate;    // Date of the current log file.  Used to detect a new day
		private const int DAYLOG_DEFAULT_DAYSKEEP = 5;
		private bool bDebugLines;      // Control output if debug lines are needed in the log
		private bool bDisableLogWriting;  // Created to turn off log file writing but to keep trace output on
		private bool bTraceOutput;
		private const int DAYLOG_MAX_LINELEN = 512;



		// Specific constants for logging
		const string logTEMP_PATH = "TEMP";
		const string logTEMP_VALUE = "TMP";
		const string LOG_EXTENSION = ".LOG";

		// ******************************************************************************************
		//  Public interface
		//  Property accessors for class values
		// ******************************************************************************************
		public bool DebugLines
		{
			get
			{
				return (bDebugLines);
			}

			set
			{
				bDebugLines = value;
			}
		}
		public bool DisableLogWriting
		{
			get
			{
				return (bDisableLogWriting);
			}

			set
			{
				bDisableLogWriting = value;
			}
		}
		public bool TraceOutput
		{
			get
			{
				return (bTraceOutput);
			}

			set
			{
				bTraceOutput = value;
			}
		}
		public string TraceOutputPrefix
		{
			get
			{
				return ( sTraceOutputPrefix );
			}

			set
			{
				if (Operators.CompareString(value, null, false) == 0)
					sTraceOutputPrefix = string.Empty;
				else
					sTraceOutputPrefix = value;
			}
		}

		public static string GenerateLogFileName(string Name)
		{
			string sToday = string.Empty;
			sToday = DateTime.Today.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
			return Name + "_" + sToday + LOG_EXTENSION;
		}

		private string fi_GenerateNewFileName()
		{
			return sDirectory + Conversions.ToString(Path.DirectorySeparatorChar) + GenerateLogFileName(sFileNameBody);
		}
		/// <summary>
		/// Delete log files that are older than lDaysOlderThan
		/// </summary>
		private void fi_DeleteOldLogFiles(int lDaysOlderThan)
		{
			if (sFileNameBody == null)
				return;
			if (sFileNameBody.Length == 0)
				return;

			try
			{
				{
					var withBlock = new DateTime();

					// Calculate the day that we will delete files that are older than today - lDaysOlderThan
					lDaysOlderThan = Math.Abs(lDaysOlderThan);
					withBlock = DateTime.FromOADate(DateTime.Today.ToOADate() - lDaysOlderThan);
					string sYear = withBlock.Year.ToString(CultureInfo.InvariantCulture);
					string sMonth = withBlock.Month.ToString(CultureInfo.InvariantCulture);
					sMonth = sMonth.PadLeft(2, '0');
					string sDay = withBlock.Day.ToString(CultureInfo.InvariantCulture);
					sDay = sDay.PadLeft(2, '0');
					string sDateToDelete = sYear + sMonth + sDay;  // Format is YYYYMMdd

					// Find all logs in the log directory
					string sSearchName = sFileNameBody + "_????????" + LOG_EXTENSION;
					var oDir = new DirectoryInfo(sDirectory);
					FileInfo[] aLogsFound = oDir.GetFiles(sSearchName, SearchOption.TopDirectoryOnly);
					foreach (FileInfo oFile in aLogsFound)
					{
						{
							var withBlock1 = oFile;
							// Get the Year, Month and Day out of the file name
							string sFileDate = withBlock1.Name.Replace(sFileNameBody + "_", "");
							sFileDate = sFileDate.Replace(LOG_EXTENSION, "");

							// String compare the file date to the date to delete.  If the file is
							//   earlier it will be erased.
							if (string.Compare(sFileDate, sDateToDelete, StringComparison.OrdinalIgnoreCase) < 0)
							{
								// Found an older log file that should be deleted.  Note the
								//   deletion in the current log
								if (loWriter != null)
								{
									if (this.fi_LogOpenForWriting(sFileNamePath, FileMode.Append))
									{
										loWriter.WriteLine(DateTime.Now.TimeOfDay.ToString() + " --  Deleting old log " + withBlock1.FullName.ToString());
										fi_LogClose();
									}
									oCreateDate = DateTime.Today;
								}

								// Now we can delete the log:
								if (withBlock1.Exists)
									withBlock1.Delete();
							}

						}
					}
				}
			}
			catch (IOException ex)
			{
				Trace.WriteLine("Daylog:  EXCEPTION when deleting old logs - " + ex.Message);
			}
			catch (System.Security.SecurityException ex)
			{
				Trace.WriteLine("Daylog:  EXCEPTION when deleting old logs - " + ex.Message);
			}
			catch (UnauthorizedAccessException ex)
			{
				Trace.WriteLine("Daylog:  EXCEPTION when deleting old logs - " + ex.Message);
			}
		}
		/// <summary>
		/// Generates and returns the filename of the file that log entries are written to.
		/// </summary>
		public string FileName
		{
			get
			{
				return fi_GenerateNewFileName();
			}
		}

		public string FilePath
		{
			get
			{
				return sDirectory;
			}

			set
			{
				// Can't set the file path to an empty directory!
				if (value == null)
					return;
				if (value.Equals(string.Empty))
					return;

				sDirectory = value;

				if (sDirectory.EndsWith(Conversions.ToString(Path.DirectorySeparatorChar), StringComparison.OrdinalIgnoreCase))
					sDirectory = sDirectory.Remove(sDirectory.Length - 1, 1);
			}
		}
		public string NameBody
		{
			get
			{
				return sFileNameBody;
			}

			set
			{
				if (Operators.CompareString(value, null, false) == 0)
					return;

				// Can't include directory characters in the name
				if (value.Contains(Conversions.ToString(Path.DirectorySeparatorChar)))
					return;

				// name part of path
				sFileNameBody = value;

				// create a file name and see if that file already exists
				string sProposedFileNamePath = fi_GenerateNewFileName();

				if (File.Exists(sProposedFileNamePath))
				{
					sFileNamePath = sProposedFileNamePath;
				}
				else
				{
					// Log file doesn't exist, make it.
					if (fi_LogOpenForWriting(sProposedFileNamePath, FileMode.OpenOrCreate))
					{
						fi_LogWriteFirstEntry();
						fi_LogClose();
					}
				}

				// Create date becomes date of log file
				oCreateDate = DateTime.Today;

			}
		}

		private bool fi_LogOpenForWriting(string sFileNamePath, FileMode oMode)
		{
			try
			{
				loStream = new FileStream(sFileNamePath, oMode, FileAccess.Write, FileShare.Write);
				loWriter = new StreamWriter(loStream);
				loWriter.AutoFlush = true;

				// Set the name of the file for future reference
				this.sFileNamePath = sFileNamePath;

				return true;
			}
			catch (ArgumentNullException ex)
			{
				Trace.WriteLine("Daylog:  EXCEPTION when opening log file for writing - " + sFileNamePath);
				Trace.WriteLine("         EXCEPTION:  " + ex.Message);
			}
			catch (ArgumentException ex)
			{
				Trace.WriteLine("Daylog:  EXCEPTION when opening log file for writing  - " + sFileNamePath);
				Trace.WriteLine("         EXCEPTION:  " + ex.Message);
			}
			catch (IOException ex)
			{
				Trace.WriteLine("Daylog:  EXCEPTION when opening log file for writing  - " + sFileNamePath);
				Trace.WriteLine("         EXCEPTION:  " + ex.Message);
			}
			catch (ObjectDisposedException ex)
			{
				Trace.WriteLine("Daylog:  EXCEPTION when opening log file for writing  - " + sFileNamePath);
				Trace.WriteLine("         EXCEPTION:  " + ex.Message);
			}
			catch (NotSupportedException ex)
			{
				Trace.WriteLine("Daylog:  EXCEPTION when opening log file for writing  - " + sFileNamePath);
				Trace.WriteLine("         EXCEPTION:  " + ex.Message);
			}

			return false;
		}
		private void fi_LogClose()
		{
			if (loWriter != null)
				loWriter.Close();
			if (loStream != null)
				loStream.Close();
		}

		/// <summary>
		/// Number of days of logs to keep.  Logs older than this will be deleted when
		///   the day changes and when the log is disposed.  Default is 5.
		/// </summary>
		public int DaysToKeepFiles
		{
			get
			{
				return lDaysToKeepFiles;
			}

			set
			{
				if (value >= 0)
				{
					lDaysToKeepFiles = value;
				}
				else
				{
					lDaysToKeepFiles = DAYLOG_DEFAULT_DAYSKEEP;
				}
			}
		}

		/// <summary>
		/// Writes a log entry of LOGBIT_INFO with no string
		/// </summary>
		public void WriteLine()
		{
			this.WriteLine(LOG_ENTRYTYPE.LOGBIT_INFO, "");
		}
		public void WriteLine(string sLogEntry)
		{
			this.WriteLine(LOG_ENTRYTYPE.LOGBIT_INFO, sLogEntry);
		}
		public void WriteLine(LOG_ENTRYTYPE lEntryType, string sLogEntry)
		{
			if (sLogEntry == null)
				sLogEntry = "-NULL-";

			// Output the trace output if it is enabled
			if (bTraceOutput)
				System.Diagnostics.Trace.WriteLine(sTraceOutputPrefix + " " + sLogEntry);

			// Log entries cannot be written, exit
			if (bDisableLogWriting)
				return;

			try
			{
				{
					// Make this thread safe (so we don't collide writing to the open file)
					System.Threading.Monitor.Enter(this);

					// The first time the log is written to, we must find the name of the executable/dll
					//   that this log object was instantiated in.  The Assembly Name will include the
					//   extension of the EXE, DLL of what the log is used in.  We want to strip off the
					//   extension before using it.
					if (NameBody.Length == 0)
					{
						string sNameAndExtenstion = Assembly.GetExecutingAssembly().ToString();
						string[] aStringPieces = sNameAndExtenstion.Split(',');
						if (aStringPieces.Length == 0)
							return;
						NameBody = aStringPieces[0];
					}

						// Make sure we are still on the same day as the log, if not
						//   close it out and open a new one
					if (DateTime.Compare(DateTime.Today, oCreateDate) != 0)
					{
						this.fi_LogClose();
						if (this.fi_LogOpenForWriting(this.fi_GenerateNewFileName(), FileMode.Append))
						{
							this.fi_LogWriteFirstEntry();
							this.fi_LogClose();
						}

						// Delete old logs
						this.fi_DeleteOldLogFiles(lDaysToKeepFiles);
					}

					if (this.fi_LogOpenForWriting(sFileNamePath, FileMode.Append))
					{

						string sEntry = Conversions.ToString((int)lEntryType);
						sEntry = sEntry.PadLeft(2, '0');

						// Only log the first lLogMaxLineLen characters of each entry
						if (sLogEntry.Length > lLogMaxLineLen)
							sLogEntry = sLogEntry.Substring(0, lLogMaxLineLen) + " [LOG ENTRTY TRUNCATED]";

						loWriter.WriteLine(DateTime.Now.TimeOfDay.ToString() + " " + sEntry + "  " + sLogEntry);
						oCreateDate = DateTime.Today;
						this.fi_LogClose();
					}
				}
			}
			// Free the lock on the log.
			finally
			{
				System.Threading.Monitor.Exit(this);
			}

			return;

		}
		private void fi_LogWriteFirstEntry()
		{
			// do nothing if should not write to the log
			if (bDisableLogWriting)
				return;

			if (loWriter == null)
				return;

			// Write the first log entry
			loWriter.WriteLine();
			loWriter.WriteLine("--------------------------------------------------------------------");
			loWriter.WriteLine("  ");
			loWriter.WriteLine("  PRIDELIO APPLICATION - EVENT LOG FILE");
			loWriter.WriteLine("  File           " + loStream.Name);
			loWriter.WriteLine("  ");
			loWriter.WriteLine("  Created by     " + sFileNameBody);
			loWriter.WriteLine("  Copyright      ©" + DateTime.Now.Year.ToString(CultureInfo.CurrentCulture) + " PRIDELIO Corporation. All rights reserved.");
			loWriter.WriteLine("  ");
			loWriter.WriteLine("  ");
			loWriter.WriteLine("  ");
			loWriter.WriteLine("  Started        " + DateTime.Now.ToString(CultureInfo.CurrentCulture));
			loWriter.WriteLine("  ");
			loWriter.WriteLine("--------------------------------------------------------------------");
			loWriter.WriteLine();
		}



		public clsDayLog() : base()
		{

			// Initialize variables.
			sDirectory = "";
			sFileNameBody = "";
			sFileNamePath = "";
			sTraceOutputPrefix = "";

			// Use the temp directory as the default log directory
			string sTempPath = Path.GetTempPath();

			//  try to set the temp directory
			if (sTempPath.Length > 0)
			{
				if (Directory.Exists(sTempPath))
				{
					// Don't include the name in the directory
					sDirectory = sTempPath;
					if (sDirectory.EndsWith(Conversions.ToString(Path.DirectorySeparatorChar), StringComparison.OrdinalIgnoreCase))
						sDirectory = sDirectory.Remove(sDirectory.Length - 1, 1);
				}
			}
			// Default the log name
			sFileNameBody = "Daylog";

			// init the trace direction
			sTraceOutputPrefix = "";

			// Calculate a few things
			lDaysToKeepFiles = DAYLOG_DEFAULT_DAYSKEEP;
			lLogMaxLineLen = DAYLOG_MAX_LINELEN;

		}



		// IDisposable
		protected virtual void Dispose(bool disposing)
		{
			if (!disposedValue)
			{
				if (disposing)
				{

					this.fi_DeleteOldLogFiles(lDaysToKeepFiles);
					// Close the log file.
					fi_LogClose();
					if (loStream != null)
					{
						loStream.Dispose();
						loStream = null;
					}
					if (loWriter != null)
					{
						loWriter.Dispose();
						loWriter = null;
					}
				}
			}
			this.disposedValue = true;
		}

		public void Dispose()
		{
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}
	}
}
