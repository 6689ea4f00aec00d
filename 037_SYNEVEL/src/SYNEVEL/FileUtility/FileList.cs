/*
 * Lists the files directly inside a directory as FileInfo objects, and throws
 * DirectoryNotFoundException when the path is not an existing directory.
 */
using System.IO;
using Logger;

namespace SYNEVEL.FileUtility
{
	public class FileList
	{
		public static FileInfo[] Get(string a_Path)
		{
			FileInfo fileInfo = null;
			if (!Directory.Exists(a_Path))
			{
				throw new DirectoryNotFoundException(a_Path);
			}
			string[] files = Directory.GetFiles(a_Path);
			// files.Length - 1 + 1 is just files.Length; an empty directory gives an empty array
			// and skips the loop.
			FileInfo[] array = new FileInfo[files.Length - 1 + 1];
			int num = 0;
			if (num <= array.Length - 1)
			{
				do
				{
					try
					{
						fileInfo = new FileInfo(files[num]);
					}
					catch (FileNotFoundException)
					{
					}
					array[num] = fileInfo;
					num++;
				} while (num <= array.Length - 1);
			}
			return array;
		}
	}
}
