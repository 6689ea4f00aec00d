/*
 * Static helpers that serialize objects to byte arrays and back with BinaryFormatter, hash files
 * with SHA-1, and take the file name from a path. ComputeFileHash and ComputeFileHashFromPath call
 * each other, so either an open stream or a path can be hashed.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Versioning;
using System.Security.Cryptography;
using Logger;

namespace FileShares
{
	internal class SerializationHelper
	{
		public static string PacketClass
		{
			get { return EvbeVel.etUtilType.UT_File.ToString(); }
		}
		/// <summary>
		/// Returns the serialized bytes and writes their count through a_OutLen; a null input
		/// yields null with a count of 0.
		/// </summary>
		public static unsafe byte[] SerializeToBytes(object a_InData, int* a_OutLen)
		{
			if (a_InData == null)
			{
				*a_OutLen = 0;
				return null;
			}
			BinaryFormatter binaryFormatter = new BinaryFormatter();
			MemoryStream memoryStream = new MemoryStream();
			*a_OutLen = 0;
			binaryFormatter.Serialize(memoryStream, a_InData);
			byte[] result;
			*a_OutLen = (int)memoryStream.Position;
			result = new byte[*a_OutLen];
			byte[] buffer = memoryStream.GetBuffer();
			int num = 0;
			if (0 < *a_OutLen)
			{
				do
				{
					result[num] = buffer[num];
					num++;
				} while (num < *a_OutLen);
			}
			return result;
		}

		public static object DeserializeFromBytes(byte[] a_InData)
		{
			object result;
			if (a_InData == null)
			{
				result = null;
				return result;
			}
			BinaryFormatter binaryFormatter = new BinaryFormatter();
			MemoryStream memoryStream = new MemoryStream(a_InData);
			memoryStream.Position = 0;
			return binaryFormatter.Deserialize(memoryStream);
		}

		public static string ComputeFileHash(FileStream a_Stream)
		{
			string result;
			if (!a_Stream.CanRead)
			{
				result = ComputeFileHashFromPath(a_Stream.Name);
				return result;
			}
			// Rewinding before and after makes the hash cover the whole file and leaves the stream
			// at its start for the caller.
			a_Stream.Position = 0;
			byte[] value = new SHA1CryptoServiceProvider().ComputeHash(a_Stream);
			a_Stream.Position = 0;
			result = BitConverter.ToString(value);
			return result;
		}

		public static string ComputeFileHashFromPath(string a_File)
		{
			FileStream fileStream = new FileStream(a_File, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
			try
			{
				return ComputeFileHash(fileStream);
			}
			finally
			{
				fileStream.Close();
			}
		}

		public static string GetFileName(string a_File)
		{
			if (a_File == null)
			{
				return null;
			}
			// LastIndexOfAny returns -1 when neither separator occurs, so the whole string is
			// kept; dir\sub/a.txt gives a.txt.
			return a_File.Substring(a_File.LastIndexOfAny(new char[] { '\\', '/' }) + 1);
		}

		public static string GetDisplayName(string a_File)
		{
			if (a_File == null)
			{
				return "(none)";
			}
			return GetFileName(a_File);
		}

		public static object SharedState = new object();
	}
}
