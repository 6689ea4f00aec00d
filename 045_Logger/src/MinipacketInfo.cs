/*
 * Reads and writes one record: an Int16 key, a UInt16 length and that many value bytes,
 * little-endian. For example, key 10 with "hi" becomes 0A 00 02 00 68 69. A value shorter than its
 * length field makes Deserialize throw SerializationException.
 */
using System;
using System.IO;
using System.Runtime.Serialization;

namespace Logger
{
	class MinipacketInfo
	{
		public short Key;
		public ushort Length;

		public byte[] Value;

		public void Deserialize(System.IO.BinaryReader br)
		{
			Key = br.ReadInt16();
			Length = br.ReadUInt16();
			Value = br.ReadBytes((int) Length);

			if(Value.Length != Length)
			{
				throw new SerializationException("Minipacket length field value (= " + Length + ") and data field length (= " + Value.Length + ") do not match.");
			}
		}

		public void Serialize(System.IO.BinaryWriter bw)
		{
			bw.Write(Key);
			ushort length = Length;

			if(Value == null)
			{
				bw.Write((ushort) 0);
			}
			else
			{
				length = (ushort) Math.Min(Length, Value.Length);
				bw.Write(length);
			}

			if(Value != null)
			{
				bw.Write(Value, 0, length);
			}
		}
	}
}
