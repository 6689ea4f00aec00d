namespace Protocol
{
  using System;
  using System.Collections.Generic;
  using System.IO;

  /// <summary>
  /// Packet framing: signature, sequence number, data length and a XOR check value.
  /// </summary>
  internal static class PacketProtocol
  {
    /// <summary>
    /// Builds one framed packet.
    /// </summary>
    public class PacketBuilder
    {
      private int mSeqNum;
      private int mLength;
      private BinaryWriter mWriter;
      private MemoryStream mStream;

      /// <summary>
      /// Bytes that start every packet.
      /// </summary>
      public static byte[] Signature = new byte[] { 99, 199, 50, 218, 119 };
      /// <summary>
      /// Length of the packet header.
      /// </summary>
      public static int HeaderLength = 12 + Signature.Length;

      public PacketBuilder(int aSeqNum)
      {
        mSeqNum = aSeqNum;
        mLength = 0;
        mStream = new MemoryStream();
        mWriter = new BinaryWriter(mStream);
        mWriter.Write(Signature);
        // room for sequence number, length and check value
        mWriter.Write(0);
        mWriter.Write(0);
        mWriter.Write(0);
      }

      ~PacketBuilder()
      {
        mWriter.Close();
        mStream.Close();
      }

      /// <summary>
      /// Checks the header at the given offset. Returns true if there is not yet enough data to tell.
      /// </summary>
      public static bool CheckHeader(byte[] aInData, int aOffset, int aCount)
      {
        if (aCount < HeaderLength)
          return true;
        MemoryStream stream = new MemoryStream(aInData);
        stream.Position = aOffset;
        BinaryReader reader = new BinaryReader(stream);
        for (int i = 0; i < Signature.Length; i++)
        {
          if (reader.ReadByte() != Signature[i])
            return false;
        }
        int seqNum = reader.ReadInt32();
        int length = reader.ReadInt32();
        int check = seqNum ^ length;
        if (reader.ReadInt32() != check)
        {
          reader.Close();
          stream.Close();
          return false;
        }
        reader.Close();
        stream.Close();
        return true;
      }

      /// <summary>
      /// Reads the data length from the header at the given offset.
      /// </summary>
      public static int GetDataLength(byte[] aInData, int aOffset, int aCount)
      {
        if (aCount < HeaderLength)
          throw new InvalidDataException("Not enough data!");
        MemoryStream stream = new MemoryStream(aInData);
        stream.Position = aOffset;
        BinaryReader reader = new BinaryReader(stream);
        for (int i = 0; i < Signature.Length; i++)
        {
          if (reader.ReadByte() != Signature[i])
            throw new InvalidDataException("Invalid data!");
        }
        // skip the sequence number
        reader.ReadInt32();
        int length = reader.ReadInt32();
        reader.Close();
        stream.Close();
        return length;
      }

      /// <summary>
      /// Parses one packet. Returns the number of bytes consumed or 0 if data is missing.
      /// </summary>
      public static int TryParsePacket(byte[] aInData, int aOffset, int aCount, ref int aSeqNum, ref byte[] aOutData, ref int aMissing)
      {
        if (aCount < HeaderLength)
        {
          aMissing = HeaderLength - aCount;
          return 0;
        }
        int length;
        MemoryStream stream = new MemoryStream(aInData);
        stream.Position = aOffset;
        BinaryReader reader = new BinaryReader(stream);
        for (int i = 0; i < Signature.Length; i++)
        {
          if (reader.ReadByte() != Signature[i])
            throw new InvalidDataException("Invalid data!");
        }
        aSeqNum = reader.ReadInt32();
        length = reader.ReadInt32();
        if (length < 0)
          throw new InvalidDataException("Length was < 0!");
        if (reader.ReadInt32() != (aSeqNum ^ length))
          throw new InvalidDataException("Invalid data. XOR did not match!");
        if (aCount - HeaderLength < length)
        {
          aMissing = length - (aCount - HeaderLength);
          return 0;
        }
        aOutData = reader.ReadBytes(length);
        reader.Close();
        stream.Close();
        return length + HeaderLength;
      }

      /// <summary>
      /// Appends data to the packet.
      /// </summary>
      public void Append(byte[] aData)
      {
        mWriter.Write(aData);
        mLength += aData.Length;
        if (mLength > int.MaxValue)
          throw new ArgumentOutOfRangeException("aData", "Total data in packet exceeded the maximum " + int.MaxValue.ToString() + "bytes!");
      }

      /// <summary>
      /// Writes the header and returns the whole packet.
      /// </summary>
      public byte[] Finish()
      {
        mStream.Position = Signature.Length;
        mWriter.Write(mSeqNum);
        mWriter.Write(mLength);
        mWriter.Write(mSeqNum ^ mLength);
        mStream.Flush();
        return mStream.ToArray();
      }
    }

    /// <summary>
    /// Collects received data and splits it into complete packets.
    /// </summary>
    public class PacketBuffer
    {
      private byte[] mBuf;
      private int mBlockLength;
      private int mBufSize;

      public PacketBuffer()
      {
        mBuf = null;
        mBlockLength = 0;
        mBufSize = 0;
      }

      /// <summary>
      /// Returns true if the buffer holds no data.
      /// </summary>
      /// <returns>True or false</returns>
      public bool IsEmpty()
      {
        return mBlockLength == 0;
      }

      /// <summary>
      /// Inserts data to the buffer.
      /// </summary>
      /// <param name="aLen"></param>
      public void Append(byte[] aData, int aLen)
      {
        if (mBuf == null || mBufSize<mBlockLength+aLen)
        {
          mBufSize = mBlockLength+aLen;
          byte[] tmp = new byte[mBufSize];
          if (mBuf!=null)
            Buffer.BlockCopy(mBuf,0,tmp,0,mBlockLength);
          mBuf = tmp;
        }
        // copy received data to our buffer
        Buffer.BlockCopy(aData,0,mBuf,mBlockLength,aLen);
        mBlockLength+=aLen;
      } // Append

      /// <summary>
      /// Erases all data fromthe buffer.
      /// </summary>
      public void Reset()
      {
        mBlockLength = 0;
        mBufSize = 0;
      }
      
      /// <summary>
      /// Returns all complete packets stored in this buffer and erases data.
      /// </summary>
      /// <returns>A list where each item is one complete packet.</returns>
      public List<ReceivedPacket> ExtractPackets()
      {
        List<ReceivedPacket> packets = null;
        int SeqNum = 0;
        int missing = 0;
        byte[] tmp = null;
        while (mBlockLength>PacketBuilder.HeaderLength && PacketBuilder.CheckHeader(mBuf, 0, mBlockLength))
        {
          try
          {
            int expLength = PacketBuilder.GetDataLength(mBuf, 0, mBlockLength);
            if (mBlockLength >= (expLength + PacketBuilder.HeaderLength))
            {
              int pos = PacketBuilder.TryParsePacket(mBuf, 0, mBufSize, ref SeqNum, ref tmp, ref missing);
              if (packets == null)
                packets = new List<ReceivedPacket>();
              ReceivedPacket sd = new ReceivedPacket();
              sd.Sequence = SeqNum;
              sd.Payload = tmp;
              packets.Add(sd);
              int newsize = mBlockLength - pos;
              mBlockLength -= pos;
              mBufSize = newsize;
              byte[] tmp2 = new byte[newsize];
              Buffer.BlockCopy(mBuf, pos, tmp2, 0, mBlockLength);
              mBuf = tmp2;
            }
            else break;
          }
          catch (InvalidDataException ide)
          {
            int i = 0;
            // skip to the position after the last error
            for (; i < mBlockLength && !PacketBuilder.CheckHeader(mBuf, i, mBlockLength); i++) ;
            if (i != 0)
            {
              int newsize = mBlockLength - i;
              mBlockLength -= i;
              mBufSize = newsize;
              byte[] tmp2 = new byte[newsize];
              Buffer.BlockCopy(mBuf, i, tmp2, 0, mBlockLength);
              mBuf = tmp2;
            }
          }
        }
        return packets;
      }
    }

    /// <summary>
    /// Messages sent by clients.
    /// </summary>
    public enum ClientMessageType : int
    {
      IAm = 0,
      Bye = 1,
      Data = 2,
      Lookup = 3,
      KeepAlive = 4,
    }

    /// <summary>
    /// One packet taken from a buffer.
    /// </summary>
    public struct ReceivedPacket
    {
      public int Sequence;
      public byte[] Payload;
    }

    /// <summary>
    /// Messages sent by the server.
    /// </summary>
    public enum ServerMessageType : int
    {
      WhoAreYou = 0,
      Welcome = 1,
      WelcomeBack = 2,
      Denied = 3,
      Alive = 4,
      Bye = 5,
      ClientConnected = 6,
      ClientLeft = 7,
      Data = 8,
      LookupInfo = 9,
    }

    /// <summary>
    /// Fields a packet can carry.
    /// </summary>
    public enum PacketField : int
    {
      PacketType = 0,
      ClientId = 1,
      UniqueId = 2,
      Data = 3,
      Sender = 4,
      ForwardTo = 5,
      Port = 6,
      Extension = 7,
      LastReceived = 8,
      Value = 9,
      Time = 10,
    }
  }

  /// <summary>
  /// Fields of the finder's lookup packets (the server's RawPacket.RawPropertyTypes).
  /// </summary>
  public static class PacketType
  {
    public const int ConnectionType = RawPacket.RawPropertyTypes.PacketType;
    public const int ServerPort = RawPacket.RawPropertyTypes.Port;
    public const int ServerName = RawPacket.RawPropertyTypes.ServerName;
  }
}
