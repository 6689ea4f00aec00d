/*
 * Holds one FEC packet and converts it to and from bytes. The layout is a 24-byte header of set id
 * (Int64), timestamp (Int64), block id (Int32) and set count (Int32), in that order, then the
 * payload with no length prefix. Deserialize must read the fields in the order Serialize writes
 * them, and it takes every byte after the header as the payload.
 */
using ScreenTransfer;

namespace BitmapOps
{
	internal class FecPacket
	{
		long m_setId;
		long m_timestamp;
		int m_count;
		int m_blockId;
		byte[] m_data;

		public long PacketSetId
		{
			get { return m_setId; }
			set { m_setId = value; }
		}

		public int PacketCount
		{
			get { return m_count; }
			set { m_count = value; }
		}

		public int BlockId
		{
			get { return m_blockId; }
		}

		public byte[] PacketData
		{
			get { return m_data; }
			set { m_data = value; }
		}

		public FecPacket() { }

		public FecPacket(long timestamp, long setId, int setCount, int id)
		{
			m_timestamp = timestamp;
			m_setId = setId;
			m_count = setCount;
			m_blockId = id;
		}

		public byte[] Serialize()
		{
			System.IO.MemoryStream s = new System.IO.MemoryStream();
			System.IO.BinaryWriter w = new System.IO.BinaryWriter(s);

			w.Write(m_setId);
			w.Write(m_timestamp);
			w.Write(m_blockId);
			w.Write(m_count);
			w.Write(m_data);

			w.Flush();
			s.Flush();
			return s.ToArray();
		}

		public void Deserialize(byte[] bytes)
		{
			System.IO.MemoryStream s = new System.IO.MemoryStream(bytes);
			System.IO.BinaryReader r = new System.IO.BinaryReader(s);

			m_setId = r.ReadInt64();
			m_timestamp = r.ReadInt64();
			m_blockId = r.ReadInt32();
			m_count = r.ReadInt32();

			// Everything after the 24-byte header is payload, so a 30-byte input yields 6 payload
			// bytes.
			m_data = r.ReadBytes((int)r.BaseStream.Length - (int)r.BaseStream.Position);
		}
	}
}
