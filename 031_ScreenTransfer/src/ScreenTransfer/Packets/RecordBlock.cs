/*
 * Frames a payload with a 12-byte header of Int32 timestamp, Int32 payload length and an Int32
 * check equal to their sum. It also reads such frames from data that may hold only part of one. To
 * write, construct with the timestamp (zero placeholders in the header), call AddData per chunk,
 * then Encode, which rewrites the header in place. To read, IsOk and PeekLength inspect a header
 * and Decode returns the payload once all of it is present.
 */
using System;
using System.IO;

namespace ScreenTransfer.Packets {
	public class RecordBlock : IDisposable {
		public static int HeaderLen = 12;
		private int m_timeStamp;
		private int m_writtenBytes;
		private BinaryWriter m_writer;
		private MemoryStream m_stream;

		public void Dispose() {
			if (m_writer != null) {
				m_writer.Flush();
				m_writer.Close();
			}
			m_writer = null;
			if (m_stream != null) {
				m_stream.Flush();
				m_stream.Dispose();
			}
			m_stream = null;
		}

		public RecordBlock(int aTimeStamp) {
			m_timeStamp = aTimeStamp;
			m_writtenBytes = 0;

			m_stream = new MemoryStream();
			m_writer = new BinaryWriter(m_stream);

			// Write header
			m_writer.Write((Int32)0);
			m_writer.Write((Int32)0);
			m_writer.Write((Int32)0);
		}

		/// <summary>
		/// Fewer than 12 bytes cannot be judged and pass; otherwise, for example, timestamp 1000
		/// and length 250 need check 1250.
		/// </summary>
		public static bool IsOk(byte[] aInData, int aOffset, int aCount) {
			if (aCount < HeaderLen) {
				return true;
			}
			MemoryStream ms = new MemoryStream(aInData);
			ms.Position = aOffset;
			BinaryReader reader = new BinaryReader(ms);
			Int32 timestamp = reader.ReadInt32();
			Int32 length = reader.ReadInt32();
			Int32 check = timestamp + length;
			Int32 checkSum = reader.ReadInt32();

			if (checkSum != check) {
				return false;
			}
			return true;
		}

		/// <summary>
		/// Reads the length without checking the sum; -1 while the header is incomplete.
		/// </summary>
		public static int PeekLength(byte[] aInData, int aOffset, int aCount) {
			if (aCount < HeaderLen) {
				return -1;
			}
			MemoryStream ms = new MemoryStream(aInData);
			ms.Position = aOffset;
			BinaryReader reader = new BinaryReader(ms);
			reader.ReadInt32();
			Int32 length = reader.ReadInt32();
			return length;
		}

		/// <summary>
		/// aCount is the number of valid bytes from aOffset. While data is short it returns 0 with
		/// aMissing set: aCount 100 and length 200 give aMissing 200 - 88 = 112. Once complete it
		/// returns length + 12 bytes consumed. It throws on a negative length or a sum mismatch.
		/// </summary>
		public static int Decode(byte[] aInData, int aOffset, int aCount, ref int aTimeStamp, ref byte[] aOutData, ref int aMissing) {
			if (aCount < HeaderLen) {
				aMissing = HeaderLen - aCount;
				return 0;
			}
			Int32 check, length;

			MemoryStream ms = new MemoryStream(aInData);
			ms.Position = aOffset;
			BinaryReader reader = new BinaryReader(ms);
			aTimeStamp = reader.ReadInt32();
			length = reader.ReadInt32();
			if (length < 0) {
				throw new InvalidDataException("Length was < 0!");
			}

			check = aTimeStamp + length;
			if (reader.ReadInt32() != check) {
				throw new InvalidDataException("Invalid data. SUM did not match!");
			}

			if (aCount - HeaderLen < length) {
				aMissing = length - (aCount - HeaderLen);
				return 0;
			}
			aOutData = reader.ReadBytes(length);

			reader.Close();
			ms.Close();


			return length + HeaderLen;
		}

		public void AddData(byte[] aData) {
			m_writer.Write(aData);
			m_writtenBytes += aData.Length;
			if (m_writtenBytes > Int32.MaxValue) {
				throw new ArgumentOutOfRangeException("aData", "Total data in packet exceeded the maximum " + Int32.MaxValue.ToString() +"bytes!");
			}
		}

		/// <summary>
		/// Encode leaves the write position just after the header, so data added afterwards would
		/// overwrite the payload from its start; it belongs after the last AddData.
		/// </summary>
		public byte[] Encode() {
			m_stream.Position = 0;
			m_writer.Write(m_timeStamp);
			m_writer.Write(m_writtenBytes);
			m_writer.Write(m_timeStamp + m_writtenBytes);
			m_stream.Flush();
			return m_stream.ToArray();
		}
	}
}
