using System;
using System.IO;
using System.Threading;
using System.Collections;

/// <summary>
/// The writer half of a class's log file: lines are queued and written by a background thread;
/// when the file holds Logging.MaxLogLines lines it is moved to Old_&lt;name&gt;.log and started anew.
/// </summary>
internal partial class LogFiles
{
    // Queues a line for the writer thread, with the time since the log was opened when a_bTimeStamp is set.
    internal bool QueueLine(System.String a_strLine, bool a_bTimeStamp)
    {
        lock (this) {
            if (pendingLines == null) {
                return false;
            }
            if (a_bTimeStamp) {
                a_strLine = (DateTime.Now - startTime).ToString() + " " + a_strLine;
            }
            pendingLines.Add(a_strLine + "\r\n");
            Monitor.Pulse(this);
        }
        return true;
    }

    // Opens the log file; a_bRotating keeps the running writer thread.
    private void OpenFile(bool a_bRotating)
    {
        lock (this) {
            if (fileStream != null) {
                return;
            }
            startTime = DateTime.Now;
            lineCount = 0;
            fileStream = new FileStream(logPath, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
            if (!a_bRotating) {
                pendingLines = new ArrayList();
                writerThread = new Thread(WriterThreadProc);
                writerThread.IsBackground = true;
                writerThread.Start();
            }
        }
    }

    // Closes the log file after the queued lines are written; a_bRotating keeps the writer thread.
    private void CloseFile(bool a_bRotating)
    {
        Thread writer = null;
        lock (this) {
            if (!a_bRotating && pendingLines != null) {
                writer = writerThread;
                writerThread = null;
                Monitor.Pulse(this);
            }
        }
        if (writer != null && writer != Thread.CurrentThread) {
            writer.Join();
        }
        lock (this) {
            if (!a_bRotating) {
                pendingLines = null;
            }
            if (fileStream != null) {
                fileStream.Close();
                fileStream = null;
            }
        }
    }

    private void WriterThreadProc()
    {
        while (true) {
            string[] lines;
            lock (this) {
                while (pendingLines.Count == 0 && writerThread != null) {
                    Monitor.Wait(this);
                }
                lines = (string[])pendingLines.ToArray(typeof(string));
                pendingLines.Clear();
                foreach (string line in lines) {
                    WriteToFile(line);
                    if (lineCount >= Logging.MaxLogLines) {
                        CloseFile(true);
                        File.Delete(oldLogPath);
                        File.Move(logPath, oldLogPath);
                        OpenFile(true);
                    }
                }
                if (writerThread == null) {
                    return;
                }
            }
        }
    }
}
