/*
 * Provides binary serialization to and from byte arrays, plus the separators, tag prefix, message
 * tags, commands and results shared by the license client and server.
 */
using System;
using System.IO;
using System.Security.Cryptography;

internal class BinarySerializer
{
	public static byte[] Serialize(object o)
	{
		System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
		MemoryStream stream = new MemoryStream();
		
		formatter.Serialize(stream, o);
		
		// GetBuffer returns the stream's whole internal buffer, which can be longer than the data
		// written, so Position after writing gives the real length to copy.
		byte[] buffer = stream.GetBuffer();
		long offset = stream.Position;
		
		byte[] data = new byte[offset];
		
		stream.Close();
		stream.Dispose();
		
		Buffer.BlockCopy(buffer, 0, data, 0, (int)offset);
		return data;
	}
	
	public static object Deserialize(byte[] data)
	{
		System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
		MemoryStream stream = new MemoryStream(data);
		
		object o = formatter.Deserialize(stream);
		
		stream.Close();
		stream.Dispose();
		
		return o;
	}
}

internal class ProtocolConstants
{
	public const char HashSeparator = '|';
	public const char KeyValueSeparator = '=';
	public const char PathSeparator = '/';
	public const string TagPrefix = "[T#]";
}

internal enum MessageTag
{
	/// <summary>
	/// Numbering starts explicitly at 0, so the other tags follow as 1 to 5.
	/// </summary>
	Command = 0,
	SWID,
	SWIDs,
	Result,
	License,
	Tag
}

namespace Pridelio.Licensing.ServerClientCommon
{
	public enum Command
	{
		Aquire,
		Release,
		ListSWIDs,
		QueryLicenseCount,
		ReleaseAll
	}
	
	public enum Result
	{
		Success,
		Fail,
		OutOfLicenses,
		NoSuchLicense
	}
}
