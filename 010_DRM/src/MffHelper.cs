/*
 * Reads and rewrites the keyword inside .mff files, which are zip archives holding an XML entry
 * whose name ends in .mfx. Reading opens the archive and decodes that entry as UTF-8 text for
 * Keyword.GetKeyword. Writing passes the text through Keyword.AddKeyword, unpacks every entry into
 * a temporary folder, overwrites the .mfx file there and rebuilds the archive from that folder's
 * files. Paths without the .mff extension are ignored.
 */
using System;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Core;
using System.IO;

namespace DRM
{
    public class MffHelper
    {
        /// <summary>
        /// Changes only files ending in .mff, in any case, and returns silently for others. This
        /// lets CopyDirectory call it on every file it copies.
        /// </summary>
        public static void AddKeyword(string mff, string key)
        {
            if (!mff.ToLowerInvariant().EndsWith(".mff"))
                return;

            string cont = StringFromMff(mff);
            cont = DRM.Keyword.AddKeyword(cont, key);
            MffFromString(mff, cont);
        }

        /// <summary>
        /// Returns null for paths that are not .mff files and when the XML has no keyword element.
        /// </summary>
        public static string ReadKeyword(string mff)
        {
            if (!mff.ToLowerInvariant().EndsWith(".mff"))
                return null;

            string cont = StringFromMff(mff);
            string keyWord = DRM.Keyword.GetKeyword(cont);
            return keyWord;
        }

        /// <summary>
        /// Uses the first entry whose name ends in .mfx. The zip file and the entry stream are
        /// closed in finally even if reading fails.
        /// </summary>
        private static string StringFromMff(string mff)
        {
            ZipFile file = new ZipFile(mff);
            Stream fileStream = null;
            try
            {
                ZipEntry entry = Zip.FindZipEntry(file, ".mfx");
                byte[] buffer1 = new byte[4096];
                fileStream = file.GetInputStream(entry);

                string cont = "";
                MemoryStream ms = new MemoryStream();
                // Buffers the whole entry in memory and rewinds it before decoding it as UTF-8
                // text.
                StreamUtils.Copy(fileStream, ms, buffer1);
                ms.Position = 0;
                StreamReader sr = new StreamReader(ms, Encoding.UTF8);
                cont = sr.ReadToEnd();
                sr.Close();
                ms.Close();

                return cont;
            }
            finally
            {
                if (fileStream != null)
                    fileStream.Close();
                file.Close();
            }
        }

        /// <summary>
        /// Rewrites the archive in place: the original file is deleted before the new one is
        /// created. The temporary folder is named after the entry, so an entry main.mfx gives a
        /// folder main.mfx.temp under the temp path.
        /// </summary>
        private static void MffFromString(string mff, string xml)
        {
            ZipFile file = new ZipFile(mff);
            ZipEntry entry = Zip.FindZipEntry(file, ".mfx");
            string name = entry.Name;
            string tempFolder = System.IO.Path.GetTempPath() + name + ".temp" + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(tempFolder);

            try
            {
                // Extracts every entry, including the .mfx one, which is overwritten below.
                foreach (ZipEntry e in file)
                {
                    string filename = Zip.ExtractZipEntry(file, e, tempFolder);
                }
            }
            finally
            {
                file.Close();
            }

            // Writes the rewritten XML over the extracted .mfx file. StreamWriter defaults to
            // UTF-8, matching how StringFromMff reads it.
            FileStream writeXml = File.Create(tempFolder + name);
            StreamWriter wConf = new StreamWriter(writeXml);
            wConf.Write(xml);
            wConf.Close();
            writeXml.Close();

            File.Delete(mff);
            writeXml = File.Create(mff);
            using (ZipOutputStream zipStream = new ZipOutputStream(writeXml))
            {
                zipStream.SetLevel(3); // we want compression here!

                DirectoryInfo dir = new DirectoryInfo(tempFolder);
                {
                    // Adds only files lying directly in the temporary folder, under their bare
                    // names, so entries stored in subfolders of the original archive are not
                    // carried into the new one.
                    FileInfo[] allFiles = dir.GetFiles();
                    foreach (FileInfo file1 in allFiles)
                    {
                        string name2 = file1.Name;
                        Zip.WriteFileToZip(name2, file1, zipStream);
                    }
                    zipStream.Close();
                    writeXml.Close();
                    // RecursiveDeleteDirectory removes only subfolders, so the files extracted
                    // directly into the temporary folder stay there.
                    Common.RecursiveDeleteDirectory(tempFolder);
                }
            }
        }
        /// <summary>
        /// Adapts a stream to SharpZipLib's IStaticDataSource. SetStream rewinds the stream to
        /// position 0, so the stream must be seekable.
        /// </summary>
        public class CustomStaticDataSource : IStaticDataSource
        {
            private Stream _stream;
            public CustomStaticDataSource(Stream inputStream)
            {
                SetStream(inputStream);
            }
            public Stream GetSource()
            {
                return _stream;
            }

            public void SetStream(Stream inputStream)
            {
                _stream = inputStream;
                _stream.Position = 0;
            }
        }
    }
}
