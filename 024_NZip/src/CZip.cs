/*
 * Packs a list of files and folders into one ZIP archive, or extracts a ZIP archive into a folder,
 * using SharpZipLib, either through the static Zip and UnZip methods or on a background thread.
 * Zip hands the list to PackOrExtractZIP, which opens one output stream in ZipFilesOrDirectories
 * and sends each item through ZipFileOrDirectory, ZipDirectory and ZipFileMain, all writing
 * entries into that shared stream. UnZip wraps the archive name in a one-item list, and
 * PackOrExtractZIP passes each item to FastZip. Failures are logged and returned as false up the
 * chain, then become an exception in Zip or UnZip. The thread methods turn that exception into a
 * TError and pass it to whichever callback was set.
 */
using System;
using System.IO;
using System.Threading;
using System.Collections;
using NCommon;
using ICSharpCode;

using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Checksum;
using Logger;

namespace NZip
{
    /// <summary>
    /// Holds the arguments of one pack or extract job so that the job can run on a worker thread
    /// and report its result through a callback.
    /// </summary>
    public class CZip
    {
        /// <summary>
        /// Each constructor sets only one of these two callback fields, so the thread methods check
        /// each one for null before invoking it.
        /// </summary>
        private ZipCallBack zipCallBackDelegate;
        private ZipCallBackWithFile zipCallBackDelegateWithFile;
        /// <summary>
        /// Items to pack; each item's ToString() is taken as a file or folder path.
        /// </summary>
        private IEnumerable arrayList;
        private string zipFileName = "";
        /// <summary>
        /// Passed to UnZip as the folder the archive is extracted into.
        /// </summary>
        private string sourceFolder = "";
        /// <summary>
        /// Holds the most recently started worker; each Async call replaces it, and nothing here
        /// joins it.
        /// </summary>
        private Thread thread = null;

        public CZip(string aZipFileName, string aSourceFileName, IEnumerable aArrayList, ZipCallBackWithFile callbackDelegate)
        {
            zipFileName = aZipFileName;
            sourceFolder = aSourceFileName;
            arrayList = aArrayList;
            zipCallBackDelegateWithFile = callbackDelegate;
        }

        public CZip(string aZipFileName, string aSourceFileName, IEnumerable aArrayList, ZipCallBack callbackDelegate)
        {
            zipFileName = aZipFileName;
            sourceFolder = aSourceFileName;
            arrayList = aArrayList;
            zipCallBackDelegate = callbackDelegate;
        }

        /// <summary>
        /// Runs extraction synchronously. UnZip throws on any failure, so every exception, whatever
        /// its cause, is reported as EUnsupportedFileFormat.
        /// </summary>
        public void ThreadUnZip()
        {
            TError err;
            try
            {
                err = UnZip(zipFileName, sourceFolder);
            }
            catch (Exception)
            {
                err = TError.EUnsupportedFileFormat;
            }

            // A constructor sets at most one of the two callbacks, so at most one fires per call.
            if (zipCallBackDelegate != null) zipCallBackDelegate(err);
            if (zipCallBackDelegateWithFile != null) zipCallBackDelegateWithFile(err, zipFileName);
        }

        public void ThreadZip()
        {
            TError err;
            try
            {
                err = Zip(zipFileName, sourceFolder, arrayList);
            }
            catch (Exception)
            {
                // Any packing failure, such as a missing source path or an unwritable destination,
                // is reported as EFileErrorTempDir.
                err = TError.EFileErrorTempDir;
            }

            if (zipCallBackDelegate != null) zipCallBackDelegate(err);
            if (zipCallBackDelegateWithFile != null) zipCallBackDelegateWithFile(err, zipFileName);
        }

        public void AsyncZip()
        {
            // The callback runs on this new thread, not on the caller's thread, so handlers that
            // touch shared state must synchronize themselves.
            thread = new Thread(new ThreadStart(this.ThreadZip));
            thread.Start();
        }

        public void AsyncUnZip()
        {
            thread = new Thread(new ThreadStart(this.ThreadUnZip));
            thread.Start();
        }

        /// <summary>
        /// Adds one file as an entry named pathPrefix/filename, or just filename when the prefix is
        /// empty. For example, prefix "docs/img" and file C:\x\a.png give the entry
        /// "docs/img/a.png". On any error it logs and returns false, and callers stop at the first
        /// false.
        /// </summary>
        static bool ZipFileMain(string pathPrefix, string fileToZip, ZipOutputStream outputStream)
        {
            FileStream fileReader = null;
            try
            {

                FileInfo info = new FileInfo(fileToZip);

                ZipEntry entry = new ZipEntry((pathPrefix.Length > 0 ? pathPrefix + "/" : "") + info.Name);

                // FileShare.ReadWrite lets the file be opened even while another process has it
                // open for writing.
                fileReader = new FileStream(fileToZip, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);

                if (!fileReader.CanRead)
                {
                    LoggerClient.Log.LogError("NZip", "NZip: Cannot read " + fileToZip + " .");
                    return false;
                }

                entry.DateTime = info.LastWriteTime;
                // The timestamp is set before PutNextEntry, because that call writes the entry
                // header.
                outputStream.PutNextEntry(entry);
                byte[] tempBuffer = new byte[1024];

                int readBytes = 0;
                // Copies the file in 1024-byte chunks until Read returns 0 at end of file.
                while ((readBytes = fileReader.Read(tempBuffer, 0, tempBuffer.Length)) > 0)
                {
                    outputStream.Write(tempBuffer, 0, readBytes);
                }
                outputStream.Flush();
                fileReader.Close();
            }
            catch (Exception ex)
            {
                LoggerClient.Log.LogError("NZip", "NZip: Zipping for " + fileToZip + " failed.");
                LoggerClient.Log.LogError("NZip", "NZip: Exception: " + ex.ToString());
                return false;
            }
            finally
            {
                // This second Close covers the early-return and exception paths; after the Close
                // in the try block it has no further effect.
                if (fileReader != null) fileReader.Close();
            }
            return true;
        }

        /// <summary>
        /// Writes the folder's files first, then for each subfolder writes a directory entry ending
        /// in '/' and recurses with the longer prefix. For root/a.txt and root/sub/b.txt with
        /// prefix "root", the entries are root/a.txt, root/sub/, root/sub/b.txt.
        /// </summary>
        static bool ZipDirectory(string pathPrefix, string folderToZip, ZipOutputStream outputStream)
        {
            try
            {
                string[] fileNames = Directory.GetFiles(folderToZip);

                foreach (string file in fileNames)
                    if (!ZipFileMain(pathPrefix, file, outputStream))
                        return false;

                fileNames = Directory.GetDirectories(folderToZip);

                foreach (string folder in fileNames)
                {
                    // On a directory path, FileInfo.Name gives the last path segment, which
                    // becomes the folder's entry name.
                    FileInfo info = new FileInfo(folder);

                    String pathPrefixNew = (pathPrefix.Length > 0 ? pathPrefix + "/" : "") + info.Name;
                    String entryDir = pathPrefixNew + "/";

                    ZipEntry entry = new ZipEntry(entryDir);
                    outputStream.PutNextEntry(entry);
                    outputStream.Flush();

                    if (!ZipDirectory(pathPrefixNew, folder, outputStream))
                        return false;
                }
            }
            catch (Exception ex)
            {
                LoggerClient.Log.LogError("NZip", "NZip: Folder zipping failed.");
                LoggerClient.Log.LogError("NZip", "NZip: Exception: " + ex.ToString());
                return false;
            }

            return true;
        }

        /// <summary>
        /// A plain file goes in at the archive root, while a folder uses its own name as prefix so
        /// its contents stay under one top-level folder. If the path does not exist, GetAttributes
        /// throws, and ZipFilesOrDirectories catches that exception.
        /// </summary>
        static bool ZipFileOrDirectory(string fileOrFolderToZip, ZipOutputStream destinationStream)
        {
            if ((File.GetAttributes(fileOrFolderToZip) & FileAttributes.Directory) == 0)
            {
                return ZipFileMain("", fileOrFolderToZip, destinationStream);
            }

            DirectoryInfo di = new DirectoryInfo(fileOrFolderToZip);
            return ZipDirectory(di.Name, fileOrFolderToZip, destinationStream);
        }

        /// <summary>
        /// Creates the archive and adds every listed item in order into one stream, stopping at the
        /// first item that fails.
        /// </summary>
        static bool ZipFilesOrDirectories(IEnumerable filesOrFoldersToZip, string destinationZip, bool overwrite)
        {
            if (!overwrite && File.Exists(destinationZip))
            {
                LoggerClient.Log.LogWarning("NZip", "NZip: File " + destinationZip + " already exists. Zipping cancelled.");
                return false;
            }

            FileStream fileStream = null;
            ZipOutputStream outputStream = null;
            bool success = false;
            try
            {
                
                // File.Create truncates an existing file, so an older archive at this path is
                // replaced.
                fileStream = File.Create(destinationZip);
                outputStream = new ZipOutputStream(fileStream);                

                IEnumerator list = filesOrFoldersToZip.GetEnumerator();
                while (list.MoveNext())
                {
                    string fileOrFolderToZip = list.Current.ToString();
                    // Returning here leaves success false, so the finally block closes the streams
                    // and deletes the partial archive.
                    if (!ZipFileOrDirectory(fileOrFolderToZip, outputStream))
                        return false;
                }
                
                // Finish writes the archive's central directory, which readers need to list the
                // entries.
                outputStream.Finish();
                outputStream.Close();
                success = true;
            }
            catch (Exception ex)
            {
                LoggerClient.Log.LogWarning("NZip", "NZip: Exception: " + ex.ToString());
                return false;
            }
            finally
            {
                // success becomes true only after Finish and Close complete, so every failure
                // path, exceptions included, removes the incomplete file. Errors during this
                // cleanup are swallowed.
                if (!success && fileStream != null)
                {
                    try
                    {
                        if (outputStream != null) outputStream.Close();
                    }
                    catch (Exception) { }
                    fileStream.Close();
                    try { File.Delete(destinationZip); }
                    catch (Exception) { }
                }
            }

            return true;
        }

        /// <summary>
        /// Extracts the whole archive into destinationFolder with FastZip, logging and returning
        /// false on any error.
        /// </summary>
        static bool UnZipFilesOrFolder(string sourceZip, string destinationFolder)
        {
            try
            {
                FastZip zipPacker = new FastZip();

                zipPacker.ExtractZip(sourceZip, destinationFolder, "");
            }
            catch (Exception ex)
            {
                LoggerClient.Log.LogError("NZip", "NZip: Unzipping " + sourceZip + " failed.");
                LoggerClient.Log.LogError("NZip", "NZip: Exception: " + ex.ToString());
                return false;
            }

            return true;
        }

        /// <summary>
        /// In extract mode, each item is an archive extracted into destinationFolder, stopping at
        /// the first failure. Otherwise, destinationFolder is the path of the archive to create,
        /// and all items are packed into it, replacing any existing file.
        /// </summary>
        public static bool PackOrExtractZIP(
            IEnumerable enumerator,
            string destinationFolder,            
            bool bExtract)
        {
            if (bExtract)
            {
                IEnumerator list = enumerator.GetEnumerator();
                while(list.MoveNext())
                {                    
                    if (!UnZipFilesOrFolder(list.Current.ToString(), destinationFolder))
                        return false;
                }
            }
            else
            {
                if (!ZipFilesOrDirectories(enumerator, destinationFolder, true))
                    return false;
            }

            return true;
        }        

        /// <summary>
        /// Either returns HI_SUCCESS or throws; it never returns a failure code, so callers must
        /// catch.
        /// </summary>
        public static TError Zip(
            string zipFileName,           
            string sourceFileName,
            IEnumerable aArrayList
            )
        {
            if (!PackOrExtractZIP(aArrayList, zipFileName, false))
            {
                LoggerClient.Log.LogError("NZip", "NZip: Error: ZipFailure");
                throw new Exception("NZip: Adding file to a ZIP failed " + zipFileName);
            }
           
            return TError.HI_SUCCESS;                        
        }

        /// <summary>
        /// Like Zip, this returns HI_SUCCESS or throws. Here sourceFolder is the extraction target.
        /// </summary>
        public static TError UnZip(
           string zipFileName,                       
           string sourceFolder)
        {
            // The single archive name is wrapped in a list because PackOrExtractZIP takes an
            // enumerable.
            ArrayList tempList = new ArrayList();

            tempList.Add(zipFileName);

            if (!PackOrExtractZIP(tempList, sourceFolder, true))
            {
                LoggerClient.Log.LogError("NZip", "Error: ZipFailure");
                LoggerClient.Log.LogError("NZip", "Unzipping failed: " + zipFileName + " -> " + sourceFolder);
                throw new Exception("Unzipping failed: " + zipFileName + " -> " + sourceFolder);
            }

            return TError.HI_SUCCESS;                              
        }
    }
}
