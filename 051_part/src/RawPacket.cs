/*
 * Holds a packet as an ordered list of typed properties, each carrying its value as a slice of a
 * byte array that is decoded into a cached string on first read. Properties compare equal by Type
 * number alone, so lookups by type build a probe Property and let ArrayList.IndexOf find the first
 * match. Add and both remove methods clear m_bBinary whenever the list changes. Data and DataLen
 * both run GetData over a fresh MemoryStream, so every read repeats that pass.
 */
using System;
using System.IO;
using System.Collections;
using System.Runtime.InteropServices;

/// <summary>
/// This class implements a raw packet.
/// </summary>
public partial class RawPacket
{
	// RawPacket.Property
	public partial class Property
	{
		
		public Property(int a_iType, int a_Value)
		{
		  m_Get = false;
		  m_Data = null;
		  m_Type = a_iType;
		  if(a_Value.ToString() == null)
		  {
			m_Data = null;
			m_DataIndex = 0;
			m_DataLength = 0;
		  }
		  else
			ValueString = a_Value.ToString();
		  m_DataIndex = 0;
		  m_DataLength = 0;
		}

		/// <summary>
		/// Keeps a_Data by reference, not a copy; only the bytes from a_Index for a_Length are
		/// decoded by ValueString or returned by Data.
		/// </summary>
		public Property(int a_iType, byte[] a_Data, int a_Index, int a_Length)
		{
		  m_Type = a_iType;
		  m_Data = a_Data;
		  m_DataIndex = a_Index;
		  m_DataLength = a_Length;
		}
		public Property(int a_iType, object a_Value)
		{
		  m_Get = false;
		  m_Data = null;
		  m_Type = a_iType;
		  if(a_Value == null)
		  {
			m_Data = null;
			m_DataIndex = 0;
			m_DataLength = 0;
		  }
		  else
			ValueString = a_Value.ToString();
		  m_DataIndex = 0;
		  m_DataLength = 0;
		}
		public Property(int a_iType, string a_Value)
		{
		  m_Get = false;
		  m_Data = null;
		  m_Type = a_iType;
		  if(a_Value == null)
		  {
			m_Data = null;
			m_DataIndex = 0;
			m_DataLength = 0;
		  }
		  else
			ValueString = a_Value.ToString();
		  m_DataIndex = 0;
		  m_DataLength = 0;
        }
		/// <summary>
		/// Builds a property with no data, only the type and the Get flag.
		/// </summary>
		public Property(int a_iType, bool a_Get)
		{
		  m_Get = a_Get;
		  m_Data = null;
		  m_Type = a_iType;
		  m_DataIndex = 0;
		  m_DataLength = 0;
		}
		public Property(int a_iType)
		{
		  m_Get = false;
		  m_Data = null;
		  m_Type = a_iType;
		  m_DataIndex = 0;
		  m_DataLength = 0;
       }
		/// <summary>
		/// Compares only the exact runtime class and m_Type, never the value bytes, so two
		/// properties of one type with different data are equal, and a subclass instance never
		/// equals a base Property.
		/// </summary>
		public override bool Equals(object a_Compare)
		{
		  if(a_Compare == null) return false;
		  if(!a_Compare.GetType().Equals(GetType())) return false;
		  return(((Property) a_Compare).m_Type == m_Type);
		}
		
		// Properties
		public bool Get
		{
		  get
		  {
			return m_Get;
		  }
		  set
		  {
			m_Get = value;
		  }
		}
		public int Type
		{
		  get
		  {
			return m_Type;
		  }
		  set
		  {
			m_Type = value;
		  }
		}
		public string ValueString
		{
		  get 
		  {
			// The decoded string is cached; the Data setter and a null Value reset it so the next
			// read decodes again.
			if(m_Value != null) return m_Value;
			int l_Length = m_DataLength;
			if(l_Length == 0)
			{
			  m_Value = "";
			  return m_Value;
			}
			unsafe
			{
			  byte *l_Value;
			  
			  // Bytes are read as UTF-16 code units two at a time, so an odd trailing byte is
			  // dropped: a length of 5 gives 2 chars from the first 4 bytes.
			  uint l_ArraySize = (uint) (l_Length / 2);
			  l_Value = (byte*)Marshal.AllocHGlobal(new IntPtr((long)(l_ArraySize > 0x7FFFFFFF ? 0xFFFFFFFF : (l_ArraySize<<1)))).ToPointer();
			  for(int i = 0; i < l_Length && i < (int)(l_ArraySize<<1); i++) l_Value[i] = m_Data[m_DataIndex + i];
			  // The char pointer reads the copied bytes in the machine's byte order, so on
			  // little-endian hardware the bytes 41 00 give 'A'.
			  m_Value = new string((char*)l_Value, 0, (int)l_ArraySize);
			  Marshal.FreeHGlobal(new IntPtr(l_Value));
			}
			return m_Value;
		  }
		  set
		  {
			SetValueString(value);
		  }
		}
		public object Value
		{
		  get 
		  {
			return ValueString;
		  }

		  set 
		  {
			if(value == null)
			{
			  m_Data = null;
			  m_DataIndex = 0;
			  m_DataLength = 0;
			  m_Value = null;
			}
			else
              ValueString = value.ToString();
		  }
		}

		public int ValueInt
		{
		  get 
		  {
			// Convert.ToInt32 throws FormatException for non-numeric text, including the empty
			// string returned when no data is held.
			return Convert.ToInt32(ValueString);
		  }

		  set 
		  {
			ValueString = value.ToString();
		  }
		}

		public byte[] Data
		{
		  set
		  {
			m_Data = value;
			m_DataIndex = 0;
			// Reads value.Length, so a null array throws here; assign Value = null to clear
			// instead.
			m_DataLength = value.Length;
			m_Value = null;
		  }
		  get
		  {
			int l_Len;
			int l_Index = m_DataIndex;
			// Returns the stored array itself, not a copy, when the slice starts at 0 and has
			// length 0 or covers the whole array; otherwise copies the slice, e.g. index 4 and
			// length 3 give a new 3-byte array of bytes 4 to 6.
			if(l_Index == 0 && ((l_Len = m_DataLength) == 0 || l_Len == m_Data.Length)) return m_Data;
			l_Len = m_DataLength;
			byte[] l_pData = new byte[l_Len];
			Array.Copy(m_Data, l_Index, l_pData, 0, l_Len);
			return l_pData;
		  }
		}
		/// <summary>
		/// Ignores DataIndex and DataLength and hands out the whole backing array.
		/// </summary>
		public byte[] OriginalData
		{
		  get
		  {
			return m_Data;
		  }
		}
		public int DataIndex
		{
		  get
		  {
			return m_DataIndex;
		  }
		}
		public int DataLength
		{
		  get
		  {
			return m_DataLength;
		  }
		}

		
		// Protected
	    protected int m_Type;
	    protected bool m_Get;		  		
		protected string m_Value;
		protected byte[] m_Data;
        protected int m_DataIndex;
        protected int m_DataLength;
    }

    // RawPacket Methods
	// ---------------------------------------------------

	public RawPacket(byte[] a_pData, int a_DataStart)
	{
		Init(a_pData, a_DataStart);
	}

	public RawPacket(byte[] a_pData)
	{
		Init(a_pData, 0);
	}

	public RawPacket()
	{
		// Default construction starts with an empty list, so Add works at once.
		m_pDataList = new ArrayList();
		m_bBinary = false;
		m_pData = null;
		m_i64DataLen = 0;
	}

	public bool Add(Property a_pProperty)
	{
		ArrayList l_pList = m_pDataList;

		// Returns false instead of adding when no list exists.
		if(l_pList == null) return false;

		l_pList.Add(a_pProperty);

		m_bBinary = false;
		
		return true;
	}

	public Property GetAt(int a_Index)
	{
		ArrayList l_pList = m_pDataList;

		if(l_pList == null) return null;

		// Out-of-range indexes, negative ones included, yield null rather than throwing.
		if(a_Index >= 0 && a_Index < l_pList.Count) return m_pDataList[a_Index] as Property;
		return null;
	}

    public Property GetType(int a_Type)
	{
		ArrayList l_pList = m_pDataList;
		Property l_p = new Property(a_Type);

		if(l_pList == null) return null;

		// The probe matches by Type only, so with duplicate types the first in list order is
		// returned.
		int wi = l_pList.IndexOf(l_p);
		if(wi == -1) return null;
		return m_pDataList[wi] as Property;
	}

	public int IndexOf(int a_Type)
	{
		ArrayList l_pList = m_pDataList;
		Property l_p = new Property(a_Type);

		if(l_pList == null) return -1;

		return l_pList.IndexOf(l_p);
	}

	public Property RemoveAt(int a_Index)
	{
		ArrayList l_pList = m_pDataList;

		if(l_pList == null) return null;

		if(a_Index >= 0 && a_Index < l_pList.Count)
		{
		  Property l_p = m_pDataList[a_Index] as Property;
		  m_pDataList.RemoveAt(a_Index);

		  m_bBinary = false;
		
		  return l_p;
		}

		return null;
	}

	/// <summary>
	/// Removes only the first property of that type; later duplicates stay in the list.
	/// </summary>
	public Property RemoveType(int a_Type)
	{
		if(m_pDataList == null) return null;

		Property l_Prop = new Property(a_Type);

		int wi = m_pDataList.IndexOf(l_Prop);;
		if(wi >= 0 && wi < m_pDataList.Count)
		{
		  l_Prop = m_pDataList[wi] as Property;
		  m_pDataList.RemoveAt(wi);

		  m_bBinary = false;
		
		  return l_Prop;
		}

		return null;
	}

	public int Count
	{
	  get
	  {
		return (m_pDataList.Count);
	  }
	}

	public byte[] Data
	{
	  get
	  {
		MemoryStream l_pStream = new MemoryStream();
		byte[] l_pData = GetData(l_pStream);
		l_pStream.Close();
		return l_pData;
	  }
	}

	public long DataLen
	{
	  get
	  {
		MemoryStream l_pStream = new MemoryStream();
		// The serialized bytes are discarded; only m_i64DataLen is read after GetData runs.
		GetData(l_pStream);
		l_pStream.Close();
		return m_i64DataLen;
	  }
	}



    
	// Protected
	protected ArrayList m_pDataList;
	protected long m_i64DataLen;
	protected bool m_bBinary;

	protected byte[] m_pData;
}
