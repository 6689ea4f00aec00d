/*
 * Keeps global logging settings (output directory, enabled flag, line cap) and a registry of
 * per-type logs. Log.Open creates a LogFiles for the runtime type of the given object, and
 * Log.WriteLine finds that log by the same type and queues the line on it. Each LogFiles builds
 * its file paths from Logging.OutputPath when it is constructed, so OutputPath must be set before
 * Open is called.
 */
using System;

public class Logging
{
    /// <summary>
    /// A null value is ignored and the previous path is kept. Otherwise trailing separators and
    /// spaces are trimmed and exactly one separator is appended, so "logs/ " becomes "logs/".
    /// </summary>
    public static string OutputPath {
        get {
            return outputPath;
        }
        set {
            if( value != null ) {
                int iMaxChars = 2;
                char[] tchCharsToTrim = new char[iMaxChars];
                tchCharsToTrim[0] = System.IO.Path.DirectorySeparatorChar;
                tchCharsToTrim[1] = ' ';
                string strOutputPath = value.TrimEnd( tchCharsToTrim );
                strOutputPath += System.IO.Path.DirectorySeparatorChar;
                outputPath = strOutputPath;

                // If the output directory cannot be created, fall back to the temp directory.
                try {
                    if( !System.IO.Directory.Exists( strOutputPath ) ) {
                        System.IO.Directory.CreateDirectory( strOutputPath );
                    }
                } catch( Exception ) {
                    outputPath = System.IO.Path.GetTempPath();
                }
            }
        }
    }
    /// <summary>
    /// Forwards to Log.Enabled. Log.Open reads this flag only when it creates a log, so changing it
    /// leaves already opened logs as they are.
    /// </summary>
    public static bool Enabled {
        get {
            return Log.Enabled;
        }
        set {
            Log.Enabled = value;
        }
    }
    /// <summary>
    /// The getter returns true whatever value is assigned, because the setter discards its value.
    /// </summary>
    public static bool PerformanceLog {
        get {
            return true;
        }
        set {
        }
    }
    public static int MaxLogLines {
        get {
            return maxLogLines;
        }
        set {
            maxLogLines = value;
        }
    }
    private static string outputPath = null;
    private static int maxLogLines = 1000000;
}

internal partial class LogFiles : System.Object
{
    private System.Type ownerType;
    private System.IO.FileStream fileStream;
    private System.DateTime startTime;
    private System.String logName;
    private System.String logPath;
    private System.String oldLogPath;
    private bool writeFile;
    private bool forceNoWrite;
    private int lineCount;
    private System.Collections.ArrayList pendingLines;
    private System.Threading.Thread writerThread;
    /// <summary>
    /// The paths are fixed here from the current OutputPath. With OutputPath "C:\logs\" and name
    /// "Net", they become "C:\logs\Net.log" and "C:\logs\Old_Net.log". If OutputPath is null,
    /// concatenation treats it as empty, giving just "Net.log".
    /// </summary>
    public LogFiles(object a_oClass, System.String a_strLogName)
    {
        ownerType = a_oClass.GetType();
        logName = a_strLogName;
        logPath = Logging.OutputPath + a_strLogName + ".log";
        oldLogPath = Logging.OutputPath + "Old_" + logName + ".log";
        fileStream = null;
        writeFile = false;
        forceNoWrite = false;
        lineCount = 0;
        pendingLines = null;
        writerThread = null;
    }

    public System.Type Type {
        get {
            return ownerType;
        }
    }
    public System.Type GetOwnerType()
    {
        return Type;
    }
    public override System.String ToString()
    {
        return logName;
    }
    /// <summary>
    /// When forceNoWrite is set, the setter does nothing at all, so the file is neither opened nor
    /// closed.
    /// </summary>
    public bool WriteFile {
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        get {
            return writeFile;
        }
        [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        set {
            if (!forceNoWrite) {
                writeFile = value;
                if (value) {
                    OpenFile(false);
                }
                else {
                    CloseFile(false);
                }
            }
        }
    }

    public bool ForceNoWrite {
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        get {
            return forceNoWrite;
        }
        [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        set {
            forceNoWrite = value;
        }
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public bool WriteLine(System.String a_strLine)
    {
        return QueueLine(a_strLine, true);
    }
    private void OpenLogFile()
    {
        OpenFile(false);
    }
    private void CloseLogFile()
    {
        CloseFile(false);
    }
    /// <summary>
    /// Newlines are counted as byte 10 in the UTF-8 output. UTF-8 multibyte sequences never contain
    /// that byte, so "a\nb\n" adds exactly 2. Each write is flushed immediately.
    /// </summary>
    private void WriteToFile(System.String a_strLine)
    {
        if (fileStream != null) {
            char[] chars = a_strLine.ToCharArray();
            byte[] lineData = System.Text.Encoding.UTF8.GetBytes(chars);
            int count = lineData.Length;
            for (int charIndex = 0; charIndex < count; charIndex++) {
                if (lineData[charIndex] == 10) {
                    lineCount = lineCount + 1;
                }
            }
            fileStream.Write(lineData, 0, count);
            fileStream.Flush();
        }
    }
    /// <summary>
    /// Finalization is suppressed before the file is closed.
    /// </summary>
    public void Dispose()
    {
        System.GC.SuppressFinalize(this);
        CloseLogFile();
    }
}

public class Log : System.Object
{
    public static void Open(object a_oClass, System.String a_strLogName, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool a_bForceNoWrite)
    {
        // Only one log exists per runtime type. A second Open for the same type is ignored, even
        // if it passes a different name.
        if (FindLog(a_oClass) == null) {
            LogFiles newLogItem = new LogFiles(a_oClass, a_strLogName);
            // The order matters here. WriteFile is set while the new item still has forceNoWrite
            // false. The force flag is then applied, so the final assignment to WriteFile is
            // skipped when writing is forced off, and no file is opened.
            newLogItem.WriteFile = false;
            newLogItem.ForceNoWrite = a_bForceNoWrite;
            newLogItem.WriteFile = logEnabled;
            logList.Add(newLogItem);
        }
    }
    public static void Close(object a_oClass)
    {
        try {
            // The log is removed from the list before its file is closed. Any exception from these
            // steps is swallowed.
            LogFiles logItem = FindLog(a_oClass);
            if (logItem != null) {
                logList.Remove(logItem);
                logItem.WriteFile = false;
                logItem.Dispose();
            }
        }
        catch (System.Exception) { }
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public static bool WriteLine(object a_oClass, System.String a_strLine)
    {
        // Returns true whenever a log exists for the type, whatever QueueLine returns.
        LogFiles curLog = FindLog(a_oClass);
        if (curLog != null) {
            curLog.QueueLine(a_strLine, true);
            return true;
        }
        return false;
    }
    public static bool Enabled {
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        get {
            return logEnabled;
        }
        set {
            logEnabled = value;
        }
    }
    /// <summary>
    /// Linear search by exact runtime type, so a subclass does not match its base type's log.
    /// </summary>
    private static LogFiles FindLog(object a_oClass)
    {
        if (a_oClass == null) {
            return null;
        }
        System.Type cur_type = a_oClass.GetType();
        int iLogCnt = logList.Count;
        for (int iIndex = 0; iIndex < iLogCnt; iIndex++) {
            LogFiles logItem = logList[iIndex] as LogFiles;
            if (logItem.Type.Equals(cur_type)) {
                return logItem;
            }
        }
        return null;
    }

    private static bool logEnabled = true;

    private static bool initialized = false;

    private static System.Collections.ArrayList logList = new System.Collections.ArrayList();
}
