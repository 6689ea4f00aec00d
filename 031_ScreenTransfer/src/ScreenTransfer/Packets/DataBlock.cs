using System;
using System.IO;
using System.Linq;
using System.Text;

namespace ScreenTransfer.Packets
{
    public class DataBlock : IDisposable
    {
        public static int HeaderLen = 16;

        private int SeqNum;
        private int Length;

        private MemoryStream DataStream;
        private BinaryWriter Writer;

        public static void WriteBytes(Byte[] buffer, ref int index, byte[] bytes, int len)
        {
            if (len > 0)
            {
                Buffer.BlockCopy(bytes, 0, buffer, index, len);
                index += len;
            }
        }

        public static void WriteFloat(Byte[] buffer, ref int index, float value)
        {
            Buffer.BlockCopy(BitConverter.GetBytes(value), 0, buffer, index, 4);
            index += 4;
        }

        public static void WriteInt32(Byte[] buffer, ref int index, int value)
        {
            Buffer.BlockCopy(BitConverter.GetBytes(value), 0, buffer, index, 4);
            index += 4;
        }

        public static void WriteInt16(Byte[] buffer, ref int index, short value)
        {
            Buffer.BlockCopy(BitConverter.GetBytes(value), 0, buffer, index, 2);
            index += 2;
        }

        public static void WriteInt8(Byte[] buffer, ref int index, byte value)
        {
            buffer[index++] = value;
        }

        public static void WriteByte(Byte[] buffer, ref int index, byte value)
        {
            WriteInt8(buffer, ref index, value);
        }

        public static byte[] ReadBytes(Byte[] buffer, ref int index, int len)
        {
            int i = index;
            index += len;
            byte[] m = new byte[len];
            Buffer.BlockCopy(buffer, i, m, 0, len);
            return m;
        }

        public static float ReadFloat(Byte[] buffer, ref int index)
        {
            int i = index;
            index += 4;
            return BitConverter.ToSingle(buffer, i);
        }

        public static int ReadInt32(Byte[] buffer, ref int index)
        {
            int i = index;
            index += 4;
            return BitConverter.ToInt32(buffer, i);
        }

        public static short ReadInt16(Byte[] buffer, ref int index)
        {
            int i = index;
            index += 2;
            return BitConverter.ToInt16(buffer, i);
        }

        public static byte ReadInt8(Byte[] buffer, ref int index)
        {
            return buffer[index++];
        }

        public static byte ReadByte(Byte[] buffer, ref int index)
        {
            return ReadInt8(buffer, ref index);
        }

        public void Dispose()
        {
            if (Writer != null)
            {
                Writer.Flush();
                Writer.Close();
            }
            Writer = null;

            if (DataStream != null)
            {
                DataStream.Flush();
                DataStream.Dispose();
            }
            DataStream = null;
        }

        public DataBlock(int aSeqNum)
        {
            SeqNum = aSeqNum;
            Length = 0;
            DataStream = new MemoryStream();
            Writer = new BinaryWriter(DataStream);
            Writer.Write((int)0);
            Writer.Write((int)0);
            Writer.Write((int)0);
        }


        public static bool IsOk(byte[] aInData, int aOffset, int aCount)
        {
            if (aCount < HeaderLen) return true;

            MemoryStream InputStream = new MemoryStream(aInData);
            InputStream.Position = aOffset;
            BinaryReader Reader = new BinaryReader(InputStream);
            int aSeqNum = Reader.ReadInt32();
            int Length = Reader.ReadInt32();
            if (Reader.ReadInt32() != aSeqNum + Length)
                return false;

            if (Length < 0 || Length + HeaderLen > aCount)
                return false;

            InputStream.Position = Length + HeaderLen - 4 + aOffset;

            if (Reader.ReadInt32() != aSeqNum + Length)
                return false;

            return true;
        }

        public static bool FindNext(ref byte[] aData, ref int aLen, int aOffset)
        {
            int i = 0;
            while (!IsOk(aData, i+aOffset, aLen - i-aOffset))
                i++;

            if (i + aOffset != 0)
            {
                byte[] newData = new byte[aLen - i - aOffset];
                aLen -= i + aOffset;
                Buffer.BlockCopy(aData, i + aOffset, newData, 0, aLen);
                Buffer.BlockCopy(newData, 0, aData, 0, aLen);
                return true;
            }

            return false;
        }

        public static int PeekLength(byte[] aInData, int aOffset, int aCount)
        {
            if (aCount < HeaderLen) return -1;

            MemoryStream InputStream = new MemoryStream(aInData);

            InputStream.Position = aOffset;
            BinaryReader Reader = new BinaryReader(InputStream);
            int aSeqNum = Reader.ReadInt32();
            int Length = Reader.ReadInt32();
            int SUM = aSeqNum + Length;
            if (Reader.ReadInt32() != SUM)
                Length = -1;
            return Length;
        }


        public static int Decode(byte[] aInData, int aOffset, int aCount, ref int aSeqNum, ref byte[] aOutData, ref int aMissing)
        {
            if (aCount < HeaderLen)
            {
                aMissing = HeaderLen - aCount;
                return 0;
            }

            MemoryStream InputStream = new MemoryStream(aInData);
            InputStream.Position = aOffset;
            BinaryReader Reader = new BinaryReader(InputStream);
            aSeqNum = Reader.ReadInt32();

            int Length = Reader.ReadInt32();
            int SUM = aSeqNum + Length;
            if (Length < 0)
                throw new InvalidDataException("Length was < 0!");
            if (Reader.ReadInt32() != SUM)
                throw new InvalidDataException("Invalid data. SUM did not match!");
            if (aCount - DataBlock.HeaderLen < Length)
            {
                aMissing = Length - (aCount - DataBlock.HeaderLen);
                return 0;
            }
            aOutData = Reader.ReadBytes(Length);
            if (Reader.ReadInt32() != SUM)
                throw new InvalidDataException("Invalid data. SUM did not match!");

            Reader.Close();
            InputStream.Close();

            return Length + HeaderLen;
        }

        public void AddData(byte[] aData)
        {
            AddData(aData, 0, aData.Length);
        }

        public void AddData(byte[] aData, int aIndex, int aCount)
        {
            Writer.Write(aData, aIndex, aCount);
            Length += aCount;

            if (Length > int.MaxValue)
                throw new ArgumentOutOfRangeException("aData", "Total data in packet exceeded the maximum " + int.MaxValue + "bytes!");
        }

        public byte[] Encode()
        {
            DataStream.Position = 0;
            Writer.Write(SeqNum);
            Writer.Write(Length);
            Writer.Write(SeqNum + Length);
            DataStream.Position = Length + HeaderLen - 4;
            Writer.Write(SeqNum + Length);
            DataStream.Flush();
            return DataStream.ToArray();
        }
    }
}
