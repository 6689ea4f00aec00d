/*
 * Builds and unpacks package archives on separate foreground threads and reports progress through
 * events. Creating copies each source folder into a temp working folder, stamps every copied .mff
 * file with one keyword per folder, zips the copies as folder\file entries into a .scpack file,
 * and writes an info.txt listing "folder = keyword" lines. Extracting unzips a package and reads
 * one keyword back per folder from its .mff files. Each run uses a single args object that is
 * changed and re-sent at every step, and a create handler can set IsAborted to stop the run.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using ICSharpCode.SharpZipLib.Zip;
using System.IO;

namespace DRM
{
	public class PackageCreator
	{
		public class ProgressArgs
		{
			public bool IsCompleted;
			public bool IsAborted;
			public Exception Exception;
			public int CurrentJob;
			public int TotalJobs;

			public ProgressArgs()
			{
				CurrentJob = 0;
				TotalJobs = 1;
				IsCompleted = false;
				IsAborted = false;
				Exception = null;
			}
		}
		public class CreateProgressArgs : ProgressArgs
		{
			public string FullFilePath;
			public string FullInfoPath;
			/// <summary>
			/// Maps each source folder name to its keyword. It is set to a new dictionary only
			/// after the first progress event, so handlers see null in that event.
			/// </summary>
			public Dictionary<string, string> TitleKeywordCollection;

			public CreateProgressArgs()
			{
				TitleKeywordCollection = null;
				FullFilePath = null;
				FullInfoPath = null;
			}
		}
		public class ExtractProgressArgs : ProgressArgs
		{
			public string Package;
			public string DestinationDir;
			/// <summary>
			/// Maps folder names inside the package to the keywords read back from their .mff
			/// files.
			/// </summary>
			public Dictionary<string, string> TitleKeywordCollection;

			public ExtractProgressArgs()
			{
				Package = null;
				DestinationDir = null;
				TitleKeywordCollection = null;
			}
		}

		public delegate void CreateProgressCallback(CreateProgressArgs args);
		public delegate void ExtractProgressCallback(ExtractProgressArgs args);

		public event CreateProgressCallback CreateProgressed;
		public event ExtractProgressCallback ExtractProgressed;

		/// <summary>
		/// Runs CreatePackage on a new non-background thread, which keeps the process alive until
		/// the run ends. The arguments go in an object array that CreatePackage unpacks in the same
		/// order. Results arrive only through CreateProgressed, raised on that worker thread.
		/// </summary>
		public void CreatePackageAsync(List<DirectoryInfo> dirs, string fullpathToPackage, string predefinedHash)
		{
			Thread t = new Thread(CreatePackage);
			t.IsBackground = false;
			t.Start(new object[] { dirs, fullpathToPackage, predefinedHash });
		}

		/// <summary>
		/// Runs ExtractPackage on a non-background thread. Results arrive only through
		/// ExtractProgressed, raised on that thread.
		/// </summary>
		public void ExtractPackageAsync(string package, string destinationDir)
		{
			Thread t = new Thread(ExtractPackage);
			t.IsBackground = false;
			t.Start(new object[] { package, destinationDir });
		}

		private void ExtractPackage(object arg)
		{
			string package = (string)((object[])arg)[0];
			string destDir = (string)((object[])arg)[1];

			ExtractProgressArgs evArgs = new ExtractProgressArgs();
			evArgs.TitleKeywordCollection = new Dictionary<string, string>();
			evArgs.Package = package;
			if (!Directory.Exists(destDir))
				Directory.CreateDirectory(destDir);
			FileStream fs = null;
			ZipFile zf = null;
			try
			{
				fs = File.OpenRead(package);
				zf = new ZipFile(fs);
				// Counts two steps per entry: extraction and the keyword check. Directory entries
				// are counted but skipped, so 3 files plus 1 directory entry give TotalJobs 8
				// while CurrentJob ends at 6.
				evArgs.TotalJobs = (int)zf.Count * 2;
				string currentZipDirName = "";
				foreach (ZipEntry zipEntry in zf)
				{
					if (zipEntry.IsFile)
					{
						string extractedPath = Zip.ExtractZipEntry(zf, zipEntry, destDir);
						evArgs.CurrentJob++;
						OnExtractProgressed(evArgs);

						if (extractedPath.ToLowerInvariant().EndsWith(".mff"))
						{
							string zipDirname = Common.GetDirectoryName(extractedPath);

							// Reads a keyword only from the first .mff file seen in each folder.
							// This relies on a folder's entries being consecutive in the archive.
							// If a folder name reappears later, Add throws on the duplicate key
							// and the run is reported as aborted.
							if ((zipDirname != null) && !zipDirname.Equals(currentZipDirName))
							{
								currentZipDirName = zipDirname;
								string keyWord = MffHelper.ReadKeyword(extractedPath);
								if ((keyWord != null) && (keyWord.Length > 0))
									evArgs.TitleKeywordCollection.Add(currentZipDirName, keyWord);
							}
						}

						evArgs.CurrentJob++;
						OnExtractProgressed(evArgs);
					}
				}
				zf.Close();
				fs.Close();
			}
			catch (Exception e)
			{
				evArgs.IsAborted = true;
				evArgs.Exception = e;
				OnExtractProgressed(evArgs);
			}
			finally
			{
				if (zf != null)
					zf.Close();
				if (fs != null)
					fs.Close();
			}
			// and finally
			evArgs.IsCompleted = true;
			OnExtractProgressed(evArgs);
		}

		private void CreatePackage(object arg)
		{
			CreateProgressArgs evArgs = new CreateProgressArgs();
			List<DirectoryInfo> dirs = (List<DirectoryInfo>)((object[])arg)[0];
			string fullpathToPackage = (string)((object[])arg)[1];
			string externalHash = (string)((object[])arg)[2];

			// Appends .scpack when the path lacks it, comparing case-insensitively.
			if (!fullpathToPackage.ToLowerInvariant().EndsWith(Common.Constants.ScpackExtension))
				fullpathToPackage = fullpathToPackage + Common.Constants.ScpackExtension;
			string path = "";
			string filename = "";

			string tempPath = System.IO.Path.GetTempPath();
			// Splits off the folder part and keeps a trailing separator. A bare name such as
			// "out.scpack" gives the path %TEMP%\out.scpack\, which is also the working folder.
			// The package and info.txt then sit beside the copied subfolders; WriteSecurePackage
			// zips only subfolders and the final cleanup deletes only subfolders, so both files
			// remain.
			if (fullpathToPackage.Contains(Path.DirectorySeparatorChar.ToString()))
			{
				string[] parts = fullpathToPackage.Split(Path.DirectorySeparatorChar);
				filename = parts[parts.Length - 1];
				path = "";
				for (int j = 0; j < parts.Length - 1; j++)
					path = path + parts[j] + Path.DirectorySeparatorChar.ToString();
			}
			else
			{
				filename = fullpathToPackage;
				path = tempPath + filename + Path.DirectorySeparatorChar.ToString();
			}
			// The working copy lives in a temp folder named after the package file. An existing
			// working folder is first emptied of its subfolders.
			string tempFolder = tempPath + filename + Path.DirectorySeparatorChar.ToString();

			if (!Directory.Exists(tempFolder))
				Directory.CreateDirectory(tempFolder);
			else
				Common.RecursiveDeleteDirectory(tempFolder);

			evArgs.FullFilePath = path + filename;
			// info.txt is written next to the package, so two packages created in the same folder
			// write to the same info file.
			evArgs.FullInfoPath = path + Common.Constants.ScpackInfo;

			// Counts one keyword step plus two steps per file (copy and zip) for each existing
			// folder, plus one for the info file. Folders with 2 and 3 files give 5 + 7 + 1 = 13.
			int count = 0;
			foreach (DirectoryInfo dir in dirs)
			{
				if (dir.Exists)
					count = count + 2 * dir.GetFiles().Length + 1;
			}
			count++;

			evArgs.TotalJobs = count;

			try
			{
				// Sends the first event with CurrentJob 0. A handler that sets IsAborted here
				// makes OnCreateProgressed throw, which ends the run.
				OnCreateProgressed(evArgs); //init

				evArgs.TitleKeywordCollection = new Dictionary<string, string>();
				foreach (DirectoryInfo dir in dirs)
				{
					if (dir.Exists)
					{
						// CopyDirectory adds each folder name to the dictionary, so two source
						// folders with the same name throw and abort the run.
						CopyDirectory(tempFolder, dir, evArgs, externalHash);
					}
				}
				WriteSecurePackage(tempFolder, evArgs.FullFilePath, evArgs);
				WriteInfoKeyFile(evArgs.TitleKeywordCollection, evArgs.FullInfoPath, evArgs);
			}
			catch (Exception e)
			{
				evArgs.IsAborted = true;
				evArgs.Exception = e;
				OnCreateProgressed(evArgs);
				return;
			}
			finally
			{
				// Removes only the subfolders, so the working folder itself stays in the temp
				// directory.
				Common.RecursiveDeleteDirectory(tempFolder);
			}

			evArgs.IsCompleted = true;
			OnCreateProgressed(evArgs);
		}

		/// <summary>
		/// Copies the folder's top-level files, not its subfolders, into a same-named subfolder of
		/// the working copy and stamps each .mff copy with the keyword. A non-empty hash is used as
		/// the keyword for every folder; otherwise each folder gets a fresh random keyword.
		/// File.Copy throws if the target already exists.
		/// </summary>
		private void CopyDirectory(String tempFolder, DirectoryInfo directory,
			CreateProgressArgs eventargs, string hash)
		{
			string tempDirectory = tempFolder + directory.Name + Path.DirectorySeparatorChar;
			Directory.CreateDirectory(@tempDirectory);
			string keyWord = hash;
			if (keyWord == null || keyWord == "")
				keyWord = DRM.Keyword.TitleToKeyword(directory.Name);
			eventargs.TitleKeywordCollection.Add(directory.Name, keyWord);

			eventargs.CurrentJob++;
			OnCreateProgressed(eventargs);

			FileInfo[] files = directory.GetFiles();
			foreach (FileInfo file in files)
			{
				string filename = tempDirectory + file.Name;

				File.Copy(file.FullName, filename);
				MffHelper.AddKeyword(filename, keyWord);
				eventargs.CurrentJob++;
				OnCreateProgressed(eventargs);
			}
		}

		/// <summary>
		/// Writes one line per folder, for example "Title = 1A2B3C4D", then counts one job.
		/// </summary>
		private void WriteInfoKeyFile(Dictionary<string, string> TitleKeywordCollection,
			string filename, CreateProgressArgs eventargs)
		{
			using (FileStream fs = File.Create(filename))
			using (StreamWriter w = new StreamWriter(fs))
			{
				foreach (KeyValuePair<string, string> TitleKeyword in TitleKeywordCollection)
				{
					w.WriteLine(TitleKeyword.Key + " = " + TitleKeyword.Value);
				}
				w.Close();
				fs.Close();
			}

			eventargs.CurrentJob++;
			OnCreateProgressed(eventargs);
		}

		/// <summary>
		/// Zips the working folder's subfolders. Files lying directly in the working folder are not
		/// included.
		/// </summary>
		private void WriteSecurePackage(string path, string filename,
			CreateProgressArgs eventargs)
		{
			string[] dirStrings = Directory.GetDirectories(path);
			List<DirectoryInfo> dirs = new List<DirectoryInfo>();
			foreach (string dir in dirStrings)
			{
				dirs.Add(new DirectoryInfo(dir));
			}
			WriteSecurePackage(dirs, filename, eventargs);
		}

		/// <summary>
		/// Each file becomes an entry named folder\file with the platform separator, which
		/// ZipEntry.CleanName in WriteFileToZip normalises. The compression level is 3 on
		/// SharpZipLib's 0–9 scale.
		/// </summary>
		private void WriteSecurePackage(List<DirectoryInfo> dirs, string filename,
			CreateProgressArgs eventargs)
		{
			using (FileStream writeFileStream = File.Create(filename))
			using (ZipOutputStream zipStream = new ZipOutputStream(writeFileStream))
			{
				zipStream.SetLevel(3);

				foreach (DirectoryInfo dir in dirs)
				{
					if (dir.Exists)
					{
						FileInfo[] allFiles = dir.GetFiles();
						foreach (FileInfo file in allFiles)
						{
							string name = dir.Name + Path.DirectorySeparatorChar.ToString() + file.Name;
							Zip.WriteFileToZip(name, file, zipStream);

							eventargs.CurrentJob++;
							OnCreateProgressed(eventargs);
						}
					}
				}
				zipStream.Close();
				writeFileStream.Close();
			}
		}

		/// <summary>
		/// Swallows exceptions thrown by handlers. If a handler switches IsAborted from false to
		/// true on a run that has not completed, this throws "Aborted", which unwinds to
		/// CreatePackage's catch. The failure report is sent with IsAborted already true, so it
		/// does not throw again.
		/// </summary>
		private void OnCreateProgressed(CreateProgressArgs eventargs)
		{
			bool orgAbort = eventargs.IsAborted;
			try
			{
				if (CreateProgressed != null)
					CreateProgressed(eventargs);
			}
			catch (Exception)
			{ }
			if (!orgAbort && eventargs.IsAborted && !eventargs.IsCompleted)
				throw new Exception("Aborted");
		}
		/// <summary>
		/// Swallows exceptions thrown by handlers. Unlike creation, extraction cannot be stopped by
		/// a handler.
		/// </summary>
		private void OnExtractProgressed(ExtractProgressArgs eventargs)
		{
			try
			{
				if (ExtractProgressed != null)
					ExtractProgressed(eventargs);
			}
			catch (Exception)
			{ }
		}
	}
}
