using System;

namespace Pridelio.ExternalApplicationUtil
{
	/// <summary>
	/// Writes log entries of the external application util
	/// </summary>
	public class ExternalApplicationUtilLogger
	{
		#region Variables

		private static bool logEnabled;

		#endregion // Variables

		/// <summary>
		/// Constructor
		/// </summary>
		static ExternalApplicationUtilLogger()
		{
			logEnabled = getLogEnabled();
		}

		#region Private methods

		/// <summary>
		/// Reads from the registry whether logging is enabled
		/// </summary>
		/// <returns></returns>
		private static bool getLogEnabled()
		{
			int logEnabledInt = 0;
			Microsoft.Win32.RegistryKey CUKey = Microsoft.Win32.Registry.CurrentUser;
			Microsoft.Win32.RegistryKey extUtilKey = CUKey.OpenSubKey(@"Software\Pridelio\Shared Components\SYNEVEL\ExternalApp", false);
										
			if(extUtilKey != null)
			{
				logEnabledInt = (int)extUtilKey.GetValue("Log", 0);
				extUtilKey.Close();
			}

			CUKey.Close();

			if(logEnabledInt == 1)
			{
				return true;
			}

			return false;
		}
		#endregion // Private methods

		/// <summary>
		/// Write text to log file
		/// </summary>
		/// <param name="logText"></param>
		public static void WriteLog(string logText)
		{
			try
			{
				System.Diagnostics.Trace.WriteLine(System.DateTime.Now.ToString() + " " + logText);
			}
			catch
			{
			}

			if (logEnabled)
			{
				Logger.LoggerClient.Log.LogInformation("ExternalApplicationUtil", logText);
			}
		}
	}
}
