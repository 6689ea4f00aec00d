/*
 * Frames byte arrays on a stream as chunks: an eight-byte length prefix in the machine's byte
 * order, from BitConverter, followed by the payload bytes. ChunkStream wraps one stream and builds
 * a fresh DataChunk for each call, so both ends must read chunks in the order they were written.
 */
using System;
using System.Text;
using System.IO;

namespace BitmapOps
{
	internal class DataChunk
	{
		long m_length;
		byte[] m_data;

		public byte[] Data
		{
			get
			{
				return m_data;
			}
			set
			{
				m_data = value;
				if (m_data != null)
				{
					m_length = m_data.Length;
				}
				else { m_length = 0; }
			}
		}

		public void ReadFrom(Stream stream)
		{
			byte[] tmp = new byte[sizeof(long)];
			int got = 0;
			// Stream.Read may return fewer bytes than asked for, so this loops until all eight
			// header bytes arrive.
			while (got < tmp.Length)
			{
				int n = stream.Read(tmp, got, tmp.Length - got);
				if (n <= 0)
				{
					throw new EndOfStreamException("Stream ended before the chunk header was complete!");
				}
				got += n;
			}
			m_length = BitConverter.ToInt64(tmp, 0);

			// A negative length counts as zero and yields an empty array.
			long remaining = Math.Max(m_length, 0L);
			if (remaining > int.MaxValue)
			{
				throw new InvalidDataException("Chunk length exceeds the maximum array size!");
			}

			// Grow the buffer only as data actually arrives
			using (MemoryStream received = new MemoryStream())
			{
				// The buffer is capped at 81920 bytes, so a 100000-byte chunk is read in two
				// passes: 81920 bytes, then 18080.
				byte[] buffer = new byte[(int)Math.Min(remaining, 81920L)];
				while (remaining > 0)
				{
					int read = stream.Read(buffer, 0, (int)Math.Min(remaining, (long)buffer.Length));
					if (read <= 0)
					{
						throw new EndOfStreamException("Stream ended before the chunk data was complete!");
					}
					received.Write(buffer, 0, read);
					remaining -= read;
				}
				m_data = received.ToArray();
			}
		}

		public void WriteTo(Stream stream)
		{
			// Null data writes a length of 0, so ReadChunk returns an empty array, not null.
			byte[] tmp = BitConverter.GetBytes(m_length);
			stream.Write(tmp, 0, tmp.Length);
			if (m_data != null)
			{
				stream.Write(m_data, 0, m_data.Length);
			}
		}
	}

	internal class ChunkStream
	{

		Stream m_stream;

		public ChunkStream(Stream s)
		{
			m_stream = s;
		}

		public byte[] ReadChunk()
		{
			DataChunk r = new DataChunk();
			r.ReadFrom(m_stream);

			return r.Data;
		}

		public void WriteChunk(byte[] data)
		{
			DataChunk r = new DataChunk();
			r.Data = data;
			r.WriteTo(m_stream);
		}
	}
}
