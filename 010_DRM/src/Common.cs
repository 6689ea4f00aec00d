/*
 * Shared helpers for the package code: string constants that name package files and XML nodes, the
 * machine-wide content folder path, the name of a file's parent folder, and deletion of directory
 * contents. Keyword reads the constants, and PackageCreator and MffHelper use the path and
 * deletion helpers when they build, unpack and clean up temporary folders.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace DRM
{
    public class Common
    {
        internal static class Constants
        {
            internal const string MfxIntegrated = "Pridelio MFX VLE integrated";
            internal const string Definitions = "definitions";
            internal const string ScpackExtension = ".scpack";
            internal const string ScpackInfo = "info.txt";

            /// <summary>
            /// Builds the element name that Keyword uses for the keyword list by lowercasing
            /// MfxIntegrated, picking nine characters at fixed indices (up to 24, so the constant
            /// needs at least 25 characters) and passing them through XmlConvert.EncodeLocalName.
            /// Changing MfxIntegrated changes this name, and GetKeyword would then return null for
            /// files written with the old name.
            /// </summary>
            internal static string MfxKeywordList
            {
                get
                {
                    char[] source = MfxIntegrated.ToLowerInvariant().ToCharArray();
                    return System.Xml.XmlConvert.EncodeLocalName(new string(new char[] {
                        source[15], source[16], source[24], source[18], source[9],
                        source[12], source[15], source[0], source[22] })); // kept a valid XML element name
                }
            }
        }

        /// <summary>
        /// Appends a fixed subfolder path, written with backslashes, to the common application data
        /// folder, so the result always ends in a separator.
        /// </summary>
        public static string GetContentLocation()
        {
            string ContentPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            ContentPath = ContentPath + @"\PRIDELIO\Content\";
            return ContentPath;
        }

        /// <summary>
        /// Returns only the name of the folder that directly holds path, so C:\a\b\file.mff gives
        /// "b". Empty entries are dropped, so a doubled separator does not produce an empty name.
        /// The path must contain at least one folder.
        /// </summary>
        internal static string GetDirectoryName(string path)
        {
            string dir = Path.GetDirectoryName(path);
            string[] parts = dir.Split(Path.DirectorySeparatorChar.ToString().ToCharArray(),
                StringSplitOptions.RemoveEmptyEntries);

            return parts[parts.Length - 1];
        }

        /// <summary>
        /// Removes each subfolder of directory with all its contents. Files lying directly in
        /// directory, and directory itself, are kept.
        /// </summary>
        internal static void RecursiveDeleteDirectory(string directory)
        {
            string[] dirStrings = Directory.GetDirectories(directory);
            List<DirectoryInfo> dirs = new List<DirectoryInfo>();
            foreach (string dir in dirStrings)
            {
                dirs.Add(new DirectoryInfo(dir));
            }
            DeleteDirectories(dirs);
        }
        /// <summary>
        /// Works depth-first: it deletes a folder's files, recurses into its subfolders, then
        /// removes the folder once it is empty, because Directory.Delete without the recursive flag
        /// only removes empty folders. Folders that no longer exist are skipped.
        /// </summary>
        internal static void DeleteDirectories(List<DirectoryInfo> dirs)
        {
            foreach (DirectoryInfo dir in dirs)
            {
                if (dir.Exists)
                {
                    FileInfo[] fi = dir.GetFiles();
                    foreach (FileInfo f in fi)
                    {
                        File.Delete(f.FullName);
                    }
                    DeleteDirectories(new List<DirectoryInfo>(dir.GetDirectories()));
                    Directory.Delete(dir.FullName);
                }
            }
        }
    }
}
