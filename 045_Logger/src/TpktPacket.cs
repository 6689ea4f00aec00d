/*
 * Builds, writes and parses a TPKT frame: a header of version, reserved byte and total length,
 * followed by an optional data segment. Setting DataSegment keeps packetLength equal to header
 * plus data. Serialize writes that layout to a BinaryWriter or a caller-supplied array, and
 * Deserialize checks a received array against it before taking the data.
 */
using System;
using System.IO;
using System.Runtime.Serialization;

namespace Logger
{
  /// <summary>
  /// A class describing TPKT Transport Service on top of TCP.
  /// See http://www.ietf.org/rfc/rfc1006
  /// </summary>
  public class TpktPacket
  {
    public static readonly byte DefinedVersion = 3;   // RFC 1006
    public static readonly byte DefinedReserved = 0;  // RFC 1006
    /// <summary>
    /// Version, reserved and a 16-bit length, 4 bytes in all.
    /// </summary>
    public static readonly ushort HeaderLength = 4;

    protected byte version;
    protected byte reserved;
    /// <summary>
    /// Total length including the header, so 4 means no data, and the field can describe at most
    /// 65535 bytes.
    /// </summary>
    protected UInt16 packetLength;
    protected byte[] dataSegment;

    public UInt16 PacketLength {
      get { return packetLength; }
    }

    #region Constructors
    public TpktPacket()
    {
      version = 0x03;
      reserved = 0;
      packetLength = HeaderLength;
      dataSegment = null;
    }
    #endregion

    /// <summary>
    /// Gets or sets the data segment (RFC 1006).
    /// Setting it also updates the packet length.
    /// </summary>
    public byte[] DataSegment
    {
      get { return dataSegment; }
      set
      {
        // Example: a 10-byte segment gives packetLength 14; null gives 4.
        dataSegment = value;
        if (value != null)
          packetLength = (UInt16)(HeaderLength + value.Length);
        else
          packetLength = HeaderLength;
      }
    }

    /// <summary>
    /// The array must be exactly one whole frame: a 14-byte array whose length field says 14 yields
    /// 10 data bytes, and a 4-byte array yields a null segment. Any version, reserved or length
    /// mismatch throws SerializationException.
    /// </summary>
    public void Deserialize(byte[] array)
    {
      try
      {
        MemoryStream ms = new MemoryStream(array, false);
        BinaryReader br = new BinaryReader(ms);
        version = br.ReadByte();
        reserved = br.ReadByte();
        // ReadUInt16 reads little-endian, matching the BinaryWriter used in Serialize.
        packetLength = br.ReadUInt16();
        if (version != DefinedVersion)
          throw new SerializationException("TPKT version byte mismatch!");
        if (reserved != DefinedReserved)
          throw new SerializationException("TPKT reserved byte mismatch!");
        if (packetLength != array.Length)
          throw new SerializationException("TPKT packet length mismatch!");
        int dataSegmentLength = packetLength - HeaderLength;
        if (dataSegmentLength > 0 && array.Length - HeaderLength == dataSegmentLength)
          dataSegment = br.ReadBytes(dataSegmentLength);
        else
          dataSegment = null;
      }
      catch (Exception)
      {
        throw;
      }
    }

    /// <summary>
    /// Serializes the TPKT packet.
    /// </summary>
    public void Serialize(BinaryWriter bw) {
      try {
        bw.Write(version);
        bw.Write(reserved);
        // Written as a short through BinaryWriter, so little-endian; the ushort's bit pattern is
        // kept.
        bw.Write((short)packetLength);
        int dataSegmentLength = packetLength - HeaderLength;
        // A length that promises data while no segment is set throws instead of writing a frame
        // without its data.
        if (dataSegmentLength > 0 && dataSegment != null) {
          bw.Write(dataSegment);
        } else if (dataSegmentLength > 0 && dataSegment == null) {
          throw new SerializationException("TpktPacket.Serialize: incorrect packet length!");
        }
      }
      catch (Exception) {
        throw;
      }
    }

    /// <summary>
    /// Serializes the TPKT packet into the given array.
    /// </summary>
    public void Serialize(byte[] serialized) {
      try {
        // The stream wraps the given array and cannot grow, so the array must hold at least
        // PacketLength bytes or the write throws NotSupportedException.
        MemoryStream ms = new MemoryStream(serialized, true);
        BinaryWriter bw = new BinaryWriter(ms);
        Serialize(bw);
        bw.Flush();
        ms.Flush();
        bw.Close();
        ms.Close();
      }
      catch (Exception) {
        throw;
      }
    }
  }
}
