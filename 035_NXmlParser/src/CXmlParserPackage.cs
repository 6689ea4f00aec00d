using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Threading;
using System.Xml;
using NCommon;
using NSubtitles;
using NZip;

namespace NXmlParser
{
    /// <summary>
    /// The package half: a lesson package is a zip of its XML descriptor (a .mfx whose root is
    /// "definitions") and its media and subtitle files side by side. StartWritePackage writes the host's
    /// annotations into one, StartReadPackage reads one into the timeline; both work on workerThread, answer the
    /// host through the callback and end with ReEventCall(call_smccplugin_finished).
    /// </summary>
    public partial class CXmlParser
    {
        private TError StartWritePackage(string aFilename)
        {
            if (aFilename == null || aFilename.Length == 0)
            {
                this.HandleError(TError.EUnsupportedFileFormat);
                return TError.EUnsupportedFileFormat;
            }
            this.targetPath = aFilename;
            this.tempPath = Path.Combine(Path.GetTempPath(), "xmlparser" + Process() + this.RandomNumber());
            this.StartWorker(new ThreadStart(this.WritePackage));
            return TError.ENoError;
        }

        private TError StartReadPackage(string aFilename)
        {
            if (aFilename == null || !File.Exists(aFilename))
            {
                this.HandleError(TError.EUnsupportedFileFormat);
                return TError.EUnsupportedFileFormat;
            }
            this.sourcePath = aFilename;
            this.tempPath = Path.Combine(Path.GetTempPath(), "xmlparser" + Process() + this.RandomNumber());
            this.pendingPath = this.tempPath;
            this.basePath = this.tempPath;
            this.StartWorker(new ThreadStart(this.ReadPackage));
            return TError.ENoError;
        }

        /// <summary>
        /// Removes a package folder that is no longer needed.
        /// </summary>
        private TError DeletePackageFolder(string aPath)
        {
            try
            {
                if (Directory.Exists(aPath))
                {
                    Directory.Delete(aPath, true);
                }
            }
            catch (IOException)
            {
                return TError.EFileErrorTempDir;
            }
            return TError.ENoError;
        }

        /// <summary>
        /// Stores the error for the host and answers it; no finished call follows.
        /// </summary>
        private void ReportError(TError aError)
        {
            this.processTimer.Enabled = false;
            this.callback(aError, this.eventCall);
            this.SetPropertyInt(TProperty.TPropIntErrorCode, (long)aError);
        }

        private void StartWorker(ThreadStart aWork)
        {
            this.workerThread = new Thread(aWork);
            this.workerThread.IsBackground = true;
            this.workerThread.Start();
            this.threadTimer.Enabled = true;
            this.processTimer.Enabled = true;
        }

        private void WritePackage()
        {
            try
            {
                Directory.CreateDirectory(this.tempPath);
                ArrayList files = new ArrayList();
                string descriptor = Path.Combine(this.tempPath, Path.GetFileNameWithoutExtension(this.targetPath) + ".mfx");
                XmlTextWriter writer = new XmlTextWriter(descriptor, Encoding.UTF8);
                writer.Formatting = Formatting.Indented;
                writer.WriteStartDocument();
                writer.WriteStartElement("definitions");
                this.WriteElement("userids", this.GetPropertyString(TProperty.PropertyString_FileUserIds) ?? "", writer);
                long count = this.GetPropertyInt(TProperty.TPropIntCountOfAnnotation);
                for (long index = 0; index < count; index++)
                {
                    this.SetPropertyInt(TProperty.TPropIntExportAnnotationIndex, index);
                    TAnnotation annotation = this.GetPropertyAnnotation(TProperty.TPropAnnotationIndex, TAnnotationPropertyType.TPropAnnotationContent);
                    this.WriteAnnotation(annotation, files, writer);
                }
                writer.WriteEndElement();
                writer.WriteEndDocument();
                writer.Close();
                files.Clear();
                files.AddRange(Directory.GetFiles(this.tempPath));
                CZip.Zip(this.targetPath, this.tempPath, files);
                this.DeletePackageFolder(this.tempPath);
                this.callback(TError.ENoError, this.eventCall);
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine(e.Message);
                this.DeletePackageFolder(this.tempPath);
                this.HandleError(TError.EFileErrorTempDir);
            }
        }

        private void WriteAnnotation(TAnnotation aAnnotation, ArrayList aFiles, XmlTextWriter aWriter)
        {
            aWriter.WriteStartElement("annotation");
            this.WriteElement("id", aAnnotation.iId.ToString(), aWriter);
            this.WriteElement("type", aAnnotation.iType.ToString(), aWriter);
            this.WriteElement("track", aAnnotation.iAVQTrackType.ToString(), aWriter);
            this.WriteElement("effect", this.EffectToString(aAnnotation.iEffect), aWriter);
            this.WriteElement("guislot", aAnnotation.iGuiSlot.ToString(), aWriter);
            this.WriteSubElement("start", "duration", ToDuration(aAnnotation.iStartPos), aWriter);
            this.WriteSubElement("period", "duration", ToDuration(aAnnotation.iPeriod), aWriter);
            this.WriteSubElement("seek", "duration", ToDuration(aAnnotation.iSeekPosition), aWriter);
            this.WriteSubElement("length", "duration", ToDuration(aAnnotation.iLength), aWriter);
            this.WriteElement("label", aAnnotation.iLabel ?? "", aWriter);
            this.WriteElement("data", aAnnotation.iData ?? "", aWriter);
            aWriter.WriteStartElement("media");
            string filename = aAnnotation.iFilename ?? "";
            if (filename.Length > 0)
            {
                if (File.Exists(filename) && !this.ContainsFile(aFiles, filename))
                {
                    File.Copy(filename, Path.Combine(this.tempPath, Path.GetFileName(filename)), true);
                    aFiles.Add(filename);
                }
                this.WriteFileElement(Path.GetFileName(filename), aWriter);
            }
            aWriter.WriteEndElement();
            string subtitleFile = "";
            if (aAnnotation.iSubtitles != null && aAnnotation.iSubtitles.Count > 0)
            {
                subtitleFile = "subtitles" + aAnnotation.iId + ".srt";
                aAnnotation.iSubtitles.ExportToSubRipFile(Path.Combine(this.tempPath, subtitleFile));
            }
            this.WriteElement("subtitles", subtitleFile, aWriter);
            aWriter.WriteEndElement();
        }

        private void ReadPackage()
        {
            try
            {
                Directory.CreateDirectory(this.tempPath);
                CZip.UnZip(this.sourcePath, this.tempPath);
                string[] descriptors = Directory.GetFiles(this.tempPath, "*.mfx");
                if (descriptors.Length == 0)
                {
                    this.HandleError(TError.EUnsupportedFileFormat);
                    return;
                }
                XmlTextReader reader = new XmlTextReader(descriptors[0]);
                reader.WhitespaceHandling = WhitespaceHandling.None;
                reader.MoveToContent();
                reader.ReadStartElement("definitions");
                this.SetPropertyString(TProperty.PropertyString_FileUserIds, reader.ReadElementString("userids"));
                while (reader.IsStartElement("annotation"))
                {
                    TAnnotation annotation = this.ReadAnnotation(reader);
                    if (this.timeline != null)
                    {
                        this.timeline.AddAnnotation(annotation);
                    }
                }
                reader.Close();
                this.callback(TError.ENoError, this.eventCall);
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine(e.Message);
                this.HandleError(TError.EUnsupportedFileFormat);
            }
        }

        private TAnnotation ReadAnnotation(XmlTextReader aReader)
        {
            TAnnotation annotation = CCommon.AnnotationConstruct();
            aReader.ReadStartElement("annotation");
            annotation.iId = Convert.ToInt16(aReader.ReadElementString("id"));
            annotation.iType = (TAnnotationType)Enum.Parse(typeof(TAnnotationType), aReader.ReadElementString("type"));
            annotation.iAVQTrackType = (TAVQTrackType)Enum.Parse(typeof(TAVQTrackType), aReader.ReadElementString("track"));
            string effect = aReader.ReadElementString("effect");
            annotation.iEffect = effect == "autocontinue" ? TAnnotationEffect.autocontinue : (effect == "continue" ? TAnnotationEffect.cont : TAnnotationEffect.AE_NONE);
            annotation.iGuiSlot = Convert.ToInt16(aReader.ReadElementString("guislot"));
            annotation.iStartPos = this.ParseDuration(this.ReadSubElement("start", "duration", aReader));
            annotation.iPeriod = this.ParseDuration(this.ReadSubElement("period", "duration", aReader));
            annotation.iSeekPosition = this.ParseDuration(this.ReadSubElement("seek", "duration", aReader));
            annotation.iLength = this.ParseDuration(this.ReadSubElement("length", "duration", aReader));
            annotation.iLabel = aReader.ReadElementString("label");
            annotation.iData = aReader.ReadElementString("data");
            if (aReader.IsEmptyElement)
            {
                aReader.Read();
            }
            else
            {
                aReader.ReadStartElement("media");
                annotation.iFilename = this.GetFullFileName(aReader.GetAttribute("href"));
                aReader.Skip();
                aReader.ReadEndElement();
            }
            string subtitleFile = aReader.ReadElementString("subtitles");
            if (subtitleFile.Length > 0)
            {
                this.subtitles = new CSubtitles(this.GetFullFileName(subtitleFile));
                annotation.iSubtitles = this.subtitles;
            }
            aReader.ReadEndElement();
            return annotation;
        }

        /// <summary>
        /// Milliseconds as the ISO duration that ParseDuration reads (all four parts).
        /// </summary>
        private static string ToDuration(long aMilliseconds)
        {
            TimeSpan time = TimeSpan.FromMilliseconds(Math.Max(aMilliseconds, 0));
            return "PT" + (long)time.TotalHours + "H" + time.Minutes + "M" + time.Seconds + "." + time.Milliseconds.ToString("000") + "S";
        }

        private static int Process()
        {
            return System.Diagnostics.Process.GetCurrentProcess().Id;
        }
    }
}
