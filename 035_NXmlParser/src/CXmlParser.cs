/*
 * Dispatches host plugin events to package read, write and cleanup routines, and sends debug text
 * back through host-supplied delegates. The host selects an event with SetEventCall and then calls
 * EventCall. EventCall reads and writes host state only through the delegate fields, so the host
 * must assign these first. pendingPath names a package folder that is deleted on abort, before a
 * new read, or after any failed step. Two 100 ms timers poll workerThread, and the process timer
 * reports completion through ReEventCall. The remaining helpers parse duration strings into
 * milliseconds, write small XML fragments, match file names and resolve bare names against
 * basePath.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Timers;
using System.Xml;
using NCommon;
using NSubtitles;
using NTimeline;

namespace NXmlParser
{
    public partial class CXmlParser : IDisposable
    {
        /// <summary>
        /// Stores the event chosen by SetEventCall; EventCall reads it, so SetEventCall must run
        /// before each EventCall.
        /// </summary>
        private TEventCall eventCall;
        private XmlParserCallBack callback;
        private CSubtitles subtitles;
        private string applicationType;
        /// <summary>
        /// Host-assigned callbacks. SendDebugString and EventCall invoke them without null checks,
        /// so an unassigned delegate throws NullReferenceException.
        /// </summary>
        public eventcalldelegate ReEventCall;
        public eventcallbackdelegate EventCallback;
        public getpropertyintdelegate GetPropertyInt;
        public setpropertyintdelegate SetPropertyInt;
        public getpropertystringdelegate GetPropertyString;
        public setpropertystringdelegate SetPropertyString;
        public getpropertyannotationdelegate GetPropertyAnnotation;
        public setpropertyannotationdelegate SetPropertyAnnotation;
        /// <summary>
        /// Both timers poll workerThread and switch themselves off once it has ended; the process
        /// timer also reports completion.
        /// </summary>
        private System.Timers.Timer threadTimer;
        private System.Timers.Timer processTimer;
        private CTimeline timeline;
        private Thread workerThread;
        private string basePath;
        private string sourcePath;
        private string targetPath;
        private string tempPath;
        /// <summary>
        /// A non-empty value names a package folder still to be deleted. The constructor sets it to
        /// "", and every deletion resets it to "".
        /// </summary>
        private string pendingPath;

        public void SetEventCall(TEventCall aEventCall)
        {
            this.eventCall = aEventCall;
            return;
        }

        public CXmlParser(XmlParserCallBack aCallback, CTimeline timeline)
        {
            this.callback = aCallback;
            this.basePath = "";
            this.pendingPath = "";
            // The timers are created here but not started; each fires every 100 ms once enabled.
            this.threadTimer = new System.Timers.Timer();
            this.threadTimer.Elapsed += new ElapsedEventHandler(this.OnThreadTimerElapsed);
            this.threadTimer.Interval = 100;
            this.processTimer = new System.Timers.Timer();
            this.processTimer.Elapsed += new ElapsedEventHandler(this.OnProcessTimerElapsed);
            this.processTimer.Interval = 100;
            this.subtitles = new CSubtitles();
            this.timeline = timeline;
            return;
        }

        /// <summary>
        /// Only the two timers are released; each is stopped before it is disposed.
        /// </summary>
        public void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.threadTimer.Stop();
                this.threadTimer.Dispose();
                this.processTimer.Stop();
                this.processTimer.Dispose();
            }
            return;
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
            return;
        }

        public void SetApplicationType(string t)
        {
            this.applicationType = t;
            return;
        }

        /// <summary>
        /// Dispatch on the stored event: iframe reads a package, generatefiles shows a test case,
        /// create writes a package, and abortprocess deletes the pending folder. Any other event
        /// does nothing.
        /// </summary>
        public void EventCall()
        {
            TError error;
            TEventCall currentCall;
            error = 0;
            currentCall = this.eventCall;
            if (TEventCall.call_smccplugin_iframe != currentCall)
            {
                if (TEventCall.call_smccplugin_generatefiles != currentCall)
                {
                    if (TEventCall.call_smccplugin_create != currentCall)
                    {
                        if (TEventCall.call_smccplugin_abortprocess == currentCall)
                        {
                            if (this.pendingPath.Length > 0)
                            {
                                error = this.DeletePackageFolder(this.pendingPath);
                                this.pendingPath = "";
                            }
                        }
                    }
                    else
                    {
                        error = this.StartWritePackage(this.GetPropertyString(TProperty.XML_FileName));
                    }
                }
                else
                {
                    this.ShowTestCase();
                }
            }
            else
            {
                // A stale pending folder is removed before a new read starts. The delete result is
                // then overwritten by the read result.
                if (this.pendingPath.Length > 0)
                {
                    error = this.DeletePackageFolder(this.pendingPath);
                    this.pendingPath = "";
                }
                error = this.StartReadPackage(this.GetPropertyString(TProperty.XML_FileName));
            }
            // A non-zero error from any branch deletes the pending folder, so a failed read or
            // write leaves no partial package behind.
            if (error != 0)
            {
                if (this.pendingPath.Length > 0)
                {
                    error = this.DeletePackageFolder(this.pendingPath);
                    this.pendingPath = "";
                }
            }
            return;
        }

        private void ShowTestCase()
        {
            this.SendDebugString("");
            // VIDEOMODE values 0x200 and 0x201 each produce a labelled line; any other value sends
            // only the two empty lines.
            long testCase = this.GetPropertyInt(TProperty.VIDEOMODE);
            if (0x200 == testCase)
            {
                this.SendDebugString("XMLPARSER 0x200 - TESTCASE 1");
            }
            else
            {
                if (0x201 == testCase)
                {
                    this.SendDebugString("XMLPARSER 0x201 - TESTCASE 2");
                }
            }
            this.SendDebugString("");
            return;
        }

        private void SendDebugString(string aDebugString)
        {
            // The text is stored in XML_ERROR before the callback fires, so the host can read it
            // while handling callback_debugstring.
            this.SetPropertyString(TProperty.XML_ERROR, aDebugString);
            this.EventCallback(TEventCallback.callback_debugstring);
            return;
        }

        /// <summary>
        /// The reader must be positioned on
        /// &lt;aElementName&gt;&lt;aSubElement&gt;text&lt;/aSubElement&gt;&lt;/aElementName&gt;; a
        /// mismatch makes ReadStartElement or ReadEndElement throw XmlException.
        /// </summary>
        private string ReadSubElement(string aElementName, string aSubElement, XmlTextReader aReader)
        {
            string text = null;
            text = "";
            aReader.ReadStartElement(aElementName);
            aReader.ReadStartElement(aSubElement);
            text = aReader.ReadString();
            aReader.ReadEndElement();
            aReader.ReadEndElement();
            string result = null;
            result = text;
            return result;
        }

        /// <summary>
        /// Converts a duration such as "PT1H30M15.5S" to milliseconds. Splitting on P, T, H, M, '.'
        /// and S gives the non-empty parts "1", "30", "15" and "5". The character after each part
        /// moves partIndex forward: 'M' means minutes, and 'S' or '.' means seconds. "1" becomes
        /// 3600000, "30" becomes 1800000, "15" becomes 15000, and "5" is padded to "500" ms, giving
        /// 5415500.
        /// </summary>
        private long ParseDuration(string aTime)
        {
            char[] separators = null;
            short partIndex = 0;
            long part = 0;
            long total = 0;
            int pos = 0;
            string item = null;
            IEnumerator enumerator = null;
            string[] parts = null;
            enumerator = null;
            item = null;
            partIndex = 0;
            part = 0;
            total = 0;
            separators = new char[6];
            separators[0] = 'P';
            separators[1] = 'T';
            separators[2] = 'H';
            separators[3] = 'M';
            separators[4] = '.';
            separators[5] = 'S';
            parts = aTime.Split(separators);
            enumerator = parts.GetEnumerator();
            while (enumerator.MoveNext())
            {
                item = (string)enumerator.Current;
                if (!item.Trim().Equals(""))
                {
                    partIndex += 1;
                    pos = aTime.IndexOf(item, pos) + item.Length;
                    // partIndex only moves forward, so a skipped unit still lands in the right
                    // slot. In "PT2M5S", "2" is read as minutes and "5" as seconds, giving 125000.
                    if (pos < aTime.Length && 'M' == aTime[pos] && partIndex < 2)
                    {
                        partIndex = 2;
                    }
                    if (pos < aTime.Length && ('S' == aTime[pos] || '.' == aTime[pos]) && partIndex < 3)
                    {
                        partIndex = 3;
                    }
                    if (1 == partIndex)
                    {
                        part = Convert.ToInt64(item) * 3600L * 1000L;
                    }
                    else
                    {
                        if (2 == partIndex)
                        {
                            part = Convert.ToInt64(item) * 60L * 1000L;
                        }
                        else
                        {
                            if (3 == partIndex)
                            {
                                part = Convert.ToInt64(item) * 1000L;
                            }
                            else
                            {
                                if (4 == partIndex)
                                {
                                    // Only the first three fraction digits are used, so "5"
                                    // becomes 500 and "1234" becomes 123 milliseconds.
                                    part = Convert.ToInt64(item.PadRight(3, '0').Substring(0, 3));
                                }
                            }
                        }
                    }
                    // Any other leftover character in a part, such as a 'D', makes Convert.ToInt64
                    // throw FormatException before it reaches this line.
                    total = total + part;
                    part = 0;
                }
            }
            long result = total;
            return result;
        }

        private void WriteSubElement(string aElementName, string aSubElement, string aWriteString, XmlTextWriter aWriter)
        {
            Exception exception = null;
            try
            {
                aWriter.WriteStartElement(aElementName);
                aWriter.WriteStartElement(aSubElement);
                // Null or empty text produces a full end tag, <sub></sub>, rather than a
                // self-closing element.
                if (aWriteString != null && aWriteString.Length > 0)
                {
                    aWriter.WriteString(aWriteString);
                    aWriter.WriteEndElement();
                }
                else
                {
                    aWriter.WriteFullEndElement();
                }
                aWriter.WriteEndElement();
            }
            catch (Exception e)
            {
                exception = e;
                Trace.WriteLine(exception.Message);
            }
            return;
        }

        private void WriteElement(string aSubElement, string aWriteString, XmlTextWriter aWriter)
        {
            aWriter.WriteStartElement(aSubElement);
            // aWriteString must not be null; an empty value gives <name></name>.
            if (aWriteString.Length <= 0)
            {
                aWriter.WriteFullEndElement();
            }
            else
            {
                aWriter.WriteString(aWriteString);
                aWriter.WriteEndElement();
            }
            return;
        }

        private void WriteFileElement(string aWriteString, XmlTextWriter aWriter)
        {
            aWriter.WriteStartElement("file");
            aWriter.WriteAttributeString("href", null, aWriteString);
            aWriter.WriteString("");
            aWriter.WriteEndElement();
            return;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private bool ContainsFile(ArrayList aArraylist, string aFilename)
        {
            string fileName = null;
            fileName = "";
            // Comparison ignores case through upper-invariant forms. An empty list returns false,
            // and the first match returns true.
            for (short index = 0; index < aArraylist.Count; index++)
            {
                // A bare-name comparison lets "clip.mp4" match a list entry "C:\a\Clip.MP4",
                // because both reduce to "CLIP.MP4".
                fileName = Path.GetFileName(aArraylist[index].ToString().ToUpperInvariant());
                aFilename = Path.GetFileName(aFilename.ToUpperInvariant());
                if (0 == aFilename.ToUpperInvariant().CompareTo(fileName))
                {
                    return true;
                }
                // aFilename was already reduced to its file name above, so this check only matches
                // list entries that are themselves bare names.
                if (0 == aFilename.ToUpperInvariant().CompareTo(aArraylist[index].ToString().ToUpperInvariant()))
                {
                    return true;
                }
            }
            return false;
        }

        private string EffectToString(TAnnotationEffect aEffect)
        {
            string result = null;
            // Only autocontinue and cont have names; every other effect maps to "Unknown".
            if (aEffect == TAnnotationEffect.autocontinue)
            {
                result = "autocontinue";
            }
            else
            {
                if (aEffect == TAnnotationEffect.cont)
                {
                    result = "continue";
                }
                else
                {
                    result = "Unknown";
                }
            }
            return result;
        }

        private void OnThreadTimerElapsed(object aSource, ElapsedEventArgs aEventArgs)
        {
            // Runs on a timer thread. workerThread must be assigned before the timer is enabled,
            // or IsAlive throws NullReferenceException.
            if (!this.workerThread.IsAlive)
            {
                this.threadTimer.Enabled = false;
            }
            return;
        }

        private void OnProcessTimerElapsed(object aSource, ElapsedEventArgs aEventArgs)
        {
            if (!this.workerThread.IsAlive)
            {
                // The timer is disabled before finished is sent, so a single poll that sees the
                // thread ended reports completion.
                this.processTimer.Enabled = false;
                this.ReEventCall(TEventCall.call_smccplugin_finished);
            }
            return;
        }

        /// <summary>
        /// Errors are passed straight to ReportError, without further handling here.
        /// </summary>
        private void HandleError(TError aError)
        {
            this.ReportError(aError);
        }

        private short RandomNumber()
        {
            short value = 0;
            Random random = null;
            value = 0;
            random = new Random();
            // The loop body runs once, so the result is a single value from 0 to 999.
            for (int count = 0; count < 1; count++)
            {
                value = (short)random.Next(1000);
            }
            short result = value;
            return result;
        }

        private string GetFullFileName(string aFilename)
        {
            if (aFilename.Length > 0)
            {
                // A name with a directory part is returned unchanged. A bare name is joined to
                // basePath, so "clip.xml" with basePath "D:\pkg" becomes "D:\pkg\clip.xml".
                // basePath starts as "", which leaves a bare name as it is.
                if (Path.GetDirectoryName(aFilename).Length > 0)
                {
                    return aFilename;
                }
                if (Path.GetFileName(aFilename).Length > 0)
                {
                    return Path.Combine(this.basePath, aFilename);
                }
            }
            // An empty input returns "".
            return "";
        }

        public void ep()
        {
            // Only suppresses finalization for this object; the timers are not touched here.
            GC.SuppressFinalize(this);
        }
    }
}
