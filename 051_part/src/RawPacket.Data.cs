using System;
using System.IO;
using System.Text;
using System.Collections;

/// <summary>
/// The wire format of a raw packet: the property count, then per property its type, its get flag,
/// the length of its data and the data (strings as UTF-16LE). Bytes after the last property are ignored.
/// </summary>
public partial class RawPacket
{
	public partial class Property
	{
		protected void SetValueString(string a_Value)
		{
			m_Value = a_Value;
			m_Data = Encoding.Unicode.GetBytes(a_Value);
			m_DataIndex = 0;
			m_DataLength = m_Data.Length;
		}
	}

	/// <summary>Property types of the licence commands (client side).</summary>
	public enum RawPackets : byte
	{
		CMD = 0,
		SWID = 1,
		TAG = 5
	}

	/// <summary>Property types of the licence commands (server side).</summary>
	public enum TYPE
	{
		COMMAND = 0,
		SWID = 1,
		SWID_LIST = 2,
		RESULT = 3,
		LICENSE = 4,
		TAG = 5
	}

	/// <summary>Property types of the connectivity server's lookup.</summary>
	public class RawPropertyTypes
	{
		public const int PacketType = 0;
		public const int Port = 6;
		public const int ServerName = 11;
	}

	/// <summary>Packet types of the connectivity server's lookup.</summary>
	public enum RawPacketTypes
	{
		PacketLookup = 3,
		PacketLookupResponse = 9
	}

	protected void Init(byte[] a_pData, int a_DataStart)
	{
		m_pDataList = new ArrayList();
		m_bBinary = false;
		m_pData = null;
		m_i64DataLen = 0;
		if(a_pData == null || a_pData.Length - a_DataStart < 4) return;
		int l_Pos = a_DataStart;
		int l_Count = BitConverter.ToInt32(a_pData, l_Pos);
		l_Pos += 4;
		for(int i = 0; i < l_Count && l_Pos + 9 <= a_pData.Length; i++)
		{
			int l_Type = BitConverter.ToInt32(a_pData, l_Pos);
			bool l_Get = a_pData[l_Pos + 4] != 0;
			int l_Length = BitConverter.ToInt32(a_pData, l_Pos + 5);
			l_Pos += 9;
			if(l_Length < 0 || l_Pos + l_Length > a_pData.Length) break;
			Property l_p = new Property(l_Type, a_pData, l_Pos, l_Length);
			l_p.Get = l_Get;
			m_pDataList.Add(l_p);
			l_Pos += l_Length;
		}
		m_i64DataLen = l_Pos - a_DataStart;
	}

	protected byte[] GetData(MemoryStream a_pStream)
	{
		BinaryWriter l_Writer = new BinaryWriter(a_pStream);
		l_Writer.Write(m_pDataList.Count);
		foreach(Property l_p in m_pDataList)
		{
			byte[] l_Data = l_p.Data ?? new byte[0];
			l_Writer.Write(l_p.Type);
			l_Writer.Write((byte)(l_p.Get ? 1 : 0));
			l_Writer.Write(l_Data.Length);
			l_Writer.Write(l_Data);
		}
		l_Writer.Flush();
		m_pData = a_pStream.ToArray();
		m_i64DataLen = m_pData.Length;
		m_bBinary = true;
		return m_pData;
	}
}
