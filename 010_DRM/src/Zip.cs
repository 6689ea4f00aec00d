/*
 * Small SharpZipLib helpers that extract one entry to disk under a destination folder, add one
 * disk file as an entry to an output stream, and find the first entry with a given extension.
 * MffHelper and PackageCreator use them for both .mff and package archives.
 */
using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Core;

namespace DRM
{
	public class Zip
	{
		/// <summary>
		/// Writes the entry to destinationDir combined with its stored name, creating subfolders as
		/// needed and overwriting existing files, and returns the full path. Names that resolve
		/// outside destinationDir throw InvalidDataException before anything is written.
		/// </summary>
		public static string ExtractZipEntry(ZipFile zip, ZipEntry entry, string destinationDir)
		{
			byte[] buffer = new byte[4096];
			Stream zipStream = zip.GetInputStream(entry);
			using (zipStream)
			{
				string fullZipToPath = entry.Name;
				string fullPath = Path.Combine(destinationDir, fullZipToPath);
				if (!IsInsideDirectory(destinationDir, fullPath))
					throw new InvalidDataException("Zip entry '" + entry.Name + "' is outside the destination directory.");
				string directoryName = Path.GetDirectoryName(fullPath);

				if (directoryName.Length > 0)
				{
					Directory.CreateDirectory(directoryName);
				}

				using (FileStream streamWriter = File.Create(fullPath))
				{
					StreamUtils.Copy(zipStream, streamWriter, buffer);
				}
				return fullPath;
			}
		}

		/// <summary>
		/// Compares canonical full paths case-insensitively. The separator appended to root makes a
		/// sibling such as C:\out2 fail the check against base C:\out. An empty base means the
		/// current directory.
		/// </summary>
		private static bool IsInsideDirectory(string baseDir, string path)
		{
			string root = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir);
			if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
				root = root + Path.DirectorySeparatorChar;
			string target = Path.GetFullPath(path);
			return target.StartsWith(root, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// The entry carries the file's modification time and size. The data is copied in 4 KB
		/// blocks, and the entry is closed before the next one is put.
		/// </summary>
		public static void WriteFileToZip(string filename, FileInfo fileinfo, ZipOutputStream zipStream)
		{
			filename = ZipEntry.CleanName(filename);
			ZipEntry zipEntry = new ZipEntry(filename);
			zipEntry.DateTime = fileinfo.LastWriteTime;
			zipEntry.Size = fileinfo.Length;
			zipStream.PutNextEntry(zipEntry);
			byte[] buffer = new byte[4096];
			using (FileStream fs = File.OpenRead(fileinfo.FullName))
			{
				StreamUtils.Copy(fs, zipStream, buffer);

			}
			zipStream.CloseEntry();
		}

		/// <summary>
		/// Matches the name suffix case-insensitively and returns the first matching entry, or null
		/// if there is none.
		/// </summary>
		public static ZipEntry FindZipEntry(ZipFile zip, string extension)
		{
			foreach (ZipEntry entry in zip)
			{
				if (entry.Name.ToLowerInvariant().EndsWith(extension.ToLowerInvariant()))
					return entry;
			}
			return null;
		}
	}
}
