/*
 * Keeps named property values, display groups and client addresses in in-memory lists that are
 * searched one item at a time. Property values are held as strings and converted to int, long or
 * bool when read. SYNEVELPropertyBag keys entries by name, so adding a name that already exists
 * replaces that entry in place. SYNEVELGroupBag keys groups by their string ID and can also find
 * one by its BrowserGroup text. The Add, Remove and Get methods return 0 on success and -80 when
 * the name or ID is not found.
 */
using System;
using System.Collections;

namespace EvbeVel
{
	public class SYNEVELPropertyInfoBag
	{
		private ArrayList m_infos;
		private int m_count;

		public SYNEVELPropertyInfoBag()
		{
		}
	}

	public class SYNEVELPropertyValueBag
	{
		private int m_count;

		public SYNEVELPropertyValueBag()
		{
		}
	}

	public class SYNEVELPropertyInfo
	{
		private string m_name;
		private int m_type;
		private SYNEVELPropertyValueBag m_values;

		public SYNEVELPropertyInfo()
		{
		}
	}

	/// <summary>
	/// Every value is stored as text next to its type tag. The long constructor formats the number
	/// with ToString, and the op_ methods parse it back.
	/// </summary>
	[Serializable]
	public class SYNEVELPropertyValue
	{
		public etPropValueType m_etPropValueType;
		public string m_strValue;

		public SYNEVELPropertyValue(etPropValueType a_type, string a_Value)
		{
			m_etPropValueType = a_type;
			m_strValue = a_Value;
		}

		public SYNEVELPropertyValue(etPropValueType a_type, long a_Value)
		{
			m_etPropValueType = a_type;
			m_strValue = a_Value.ToString();
		}

		/// <summary>
		/// Leaves the text null, so op_int and op_long return 0, because Convert treats a null
		/// string as zero.
		/// </summary>
		public SYNEVELPropertyValue()
		{
			m_etPropValueType = etPropValueType.ptUndefined;
		}

		public int op_int()
		{
			return Convert.ToInt32(m_strValue);
		}

		public long op_long()
		{
			return Convert.ToInt64(m_strValue);
		}

		/// <summary>
		/// First tries "true" or "false" in any letter case, then falls back to a number: "5" gives
		/// true and "0" gives false. Any other text throws FormatException from op_long.
		/// </summary>
		public bool op_bool()
		{
			bool value;
			return bool.TryParse(m_strValue, out value) ? value : op_long() != 0;
		}
	}

	[Serializable]
	public class SYNEVELProperty
	{
		public string m_Name;
		public SYNEVELPropertyValue m_Value;

		public SYNEVELProperty(string a_PropertyName, SYNEVELPropertyValue a_Value)
		{
			m_Name = a_PropertyName;
			m_Value = a_Value;
		}

		public SYNEVELProperty()
		{
		}
	}

	[Serializable]
	public class SYNEVELPropertyBag : ArrayList
	{
		public SYNEVELPropertyBag() : base()
		{
		}

		/// <summary>
		/// Copies through CCMAdd, so the first entry for each name becomes a new SYNEVELProperty
		/// that shares the source's name and value objects.
		/// </summary>
		public SYNEVELPropertyBag(SYNEVELPropertyBag a_rrcSrcPropertyBag)
		{
			if (a_rrcSrcPropertyBag != null)
				foreach (SYNEVELProperty property in a_rrcSrcPropertyBag)
					CCMAdd(property);
		}

		public int CCMAdd(string a_PropertyName, SYNEVELPropertyValue a_Value)
		{
			SYNEVELProperty arguments = new SYNEVELProperty(a_PropertyName, a_Value);
			CCMAdd(arguments);
			return 0;
		}

		/// <summary>
		/// If the name already exists, the passed object itself overwrites the entry at its current
		/// index, so the order is kept. A new name is appended as a fresh SYNEVELProperty holding
		/// the same name and value.
		/// </summary>
		public int CCMAdd(SYNEVELProperty a_rrcProperty)
		{
			int num = IndexOfProperty(a_rrcProperty.m_Name);
			if (num != -1)
				this[num] = a_rrcProperty;
			else
			{
				SYNEVELProperty arguments = new SYNEVELProperty(a_rrcProperty.m_Name, a_rrcProperty.m_Value);
				this.Add(arguments);
			}
			return 0;
		}

		public int CCMRemove(string a_PropertyName)
		{
			int num = IndexOfProperty(a_PropertyName);
			if (num == -1)
			{
				return -80;
			}
			this.RemoveAt(num);
			return 0;
		}

		public int CCMRemove(SYNEVELProperty a_rrcProperty)
		{
			return CCMRemove(a_rrcProperty.m_Name);
		}

		/// <summary>
		/// A miss returns -80 and leaves a_rrcProperty unchanged. A hit hands out the stored
		/// object, not a copy.
		/// </summary>
		public int CCMGetProperty(string a_PropertyName, ref SYNEVELProperty a_rrcProperty)
		{
			int num = IndexOfProperty(a_PropertyName);
			if (num == -1)
			{
				return -80;
			}
			a_rrcProperty = this[num] as SYNEVELProperty;
			return 0;
		}

		private int IndexOfProperty(string a_PropertyName)
		{
			IEnumerator enumerator = GetEnumerator();
			if (enumerator == null)
			{
				return -1;
			}
			while (enumerator.MoveNext())
			{
				SYNEVELProperty current = enumerator.Current as SYNEVELProperty;
				if (current.m_Name.Equals(a_PropertyName))
				{
					return this.IndexOf(current);
				}
			}
			return -1;
		}

		private int RemoveAllProperties()
		{
			this.Clear();
			return 0;
		}
	}

	public class SYNEVELGroupData
	{
		private string m_audioAddress;
		private string m_browserGroup;
		private SYNEVELPropertyBag m_browserProperties;

		public SYNEVELGroupData()
		{
		}

		public string AudioAddress
		{
			get
			{
				return this.m_audioAddress;
			}
			set
			{
				this.m_audioAddress = value;
			}
		}

		public string BrowserGroup
		{
			get
			{
				return this.m_browserGroup;
			}
			set
			{
				this.m_browserGroup = value;
			}
		}

		public SYNEVELPropertyBag BrowserProperties
		{
			get
			{
				return m_browserProperties;
			}
			set
			{
				m_browserProperties = value;
			}
		}
	}

	public partial class SYNEVELGroup
	{
		public string m_sGroupID;
		public SYNEVELGroupData m_synevelGroupData;

		public SYNEVELGroup()
		{
			m_synevelGroupData = new SYNEVELGroupData();
		}

		/// <summary>
		/// Formats the number in decimal, so 7 becomes "7" and matches string lookups in
		/// SYNEVELGroupBag.
		/// </summary>
		public SYNEVELGroup(int a_GroupId)
		{
			m_sGroupID = string.Format("{0}", a_GroupId);
			m_synevelGroupData = new SYNEVELGroupData();
		}

		public SYNEVELGroup(string a_GroupId)
		{
			m_sGroupID = a_GroupId;
			m_synevelGroupData = new SYNEVELGroupData();
		}

		public override string ToString()
		{
			return m_sGroupID;
		}
	}

	public class SYNEVELGroupBag
	{
		public ArrayList m_list;

		public SYNEVELGroupBag()
		{
			m_list = new ArrayList();
		}

		/// <summary>
		/// Removes any group with the same ID and then appends, so a group that is added again
		/// moves to the end of m_list.
		/// </summary>
		public virtual int CCMAdd(SYNEVELGroup a_rrcGroup)
		{
			int num = IndexOfGroup(a_rrcGroup);
			if (num != -1)
				m_list.RemoveAt(num);
			m_list.Add(a_rrcGroup);
			return 0;
		}

		/// <summary>
		/// The temporary group only carries the ID into IndexOfGroup. The caller receives the
		/// stored data object, so edits made through it change the group held in the bag.
		/// </summary>
		public int CCMGetGroupData(string m_sGroupID, ref SYNEVELGroupData m_synevelGroupData)
		{
			int num2;
			SYNEVELGroup group = new SYNEVELGroup(m_sGroupID);
			num2 = IndexOfGroup(group);
			if (num2 != -1)
			{
				m_synevelGroupData = (m_list[num2] as SYNEVELGroup).m_synevelGroupData;
				return 0;
			}
			return -80;
		}

		/// <summary>
		/// The probe has no ID, only a BrowserGroup. The first stored group whose BrowserGroup is
		/// non-null and equal to it wins.
		/// </summary>
		public int CCMGetBrowserGroupData(string m_sGroupID, ref SYNEVELGroupData m_synevelGroupData)
		{
			int num2;
			SYNEVELGroup group = new SYNEVELGroup();
			group.m_synevelGroupData.BrowserGroup = m_sGroupID;
			num2 = IndexOfBrowserGroup(group);
			if (num2 != -1)
			{
				m_synevelGroupData = (m_list[num2] as SYNEVELGroup).m_synevelGroupData;
				return 0;
			}
			return -80;
		}

		/// <summary>
		/// Returns a new bag that shares the same group objects, skipping IDs that are exactly "1"
		/// to "4". Because the test compares strings, "01" is kept.
		/// </summary>
		public SYNEVELGroupBag SYNEVELGetGroups()
		{
			SYNEVELGroupBag bag = new SYNEVELGroupBag();
			foreach (object item in m_list)
			{
				SYNEVELGroup current = item as SYNEVELGroup;
				bool isReserved = false;
				for (int reservedId = 1; reservedId <= 4; reservedId++)
				{
					if (current.m_sGroupID.Equals(reservedId.ToString()))
					{
						isReserved = true;
						break;
					}
				}
				if (!isReserved)
				{
					bag.CCMAdd(current);
				}
			}
			return bag;
		}

		private int IndexOfGroup(SYNEVELGroup a_rrcGroup)
		{
			IEnumerator enumerator = m_list.GetEnumerator();
			while (enumerator.MoveNext())
			{
				SYNEVELGroup current = enumerator.Current as SYNEVELGroup;
				if (current.m_sGroupID.Equals(a_rrcGroup.m_sGroupID))
				{
					return m_list.IndexOf(current);
				}
			}
			return -1;
		}

		private int IndexOfBrowserGroup(SYNEVELGroup a_rrcGroup)
		{
			IEnumerator enumerator = m_list.GetEnumerator();
			if (a_rrcGroup == null)
			{
				return -1;
			}
			while (enumerator.MoveNext())
			{
				SYNEVELGroup group = enumerator.Current as SYNEVELGroup;
				SYNEVELGroupData current = group.m_synevelGroupData;
				if (current.BrowserGroup != null && current.BrowserGroup.Equals(a_rrcGroup.m_synevelGroupData.BrowserGroup))
				{
					return m_list.IndexOf(group);
				}
			}
			return -1;
		}
	}

	[Serializable]
	public class SYNEVELClientInfo
	{
		public string m_strUserName;
		public string m_strIPAddress;
		public string m_strComputerName;
		public string m_strMACAddress;

		public SYNEVELClientInfo()
		{
		}
	}

	[Serializable]
	public class SYNEVELClientAddress
	{
		public string m_cstrDomain;
		public int m_lWsId;
		/// <summary>
		/// Left out of serialization and not copied by the copy constructor, so it is null on a
		/// deserialized or copied address.
		/// </summary>
		[NonSerialized]
		public SYNEVELClientInfo m_pInfo;

		/// <summary>
		/// Trims trailing semicolons, splits on colons, and reads the first two parts as m_lWsId
		/// and m_cstrDomain. For example, "12:abc;" gives 12 and "abc", and any further parts are
		/// ignored. A null input leaves 0 and null, and a non-numeric first part throws
		/// FormatException.
		/// </summary>
		public SYNEVELClientAddress(string a_lpcstrFrom)
		{
			string text2 = ";";
			if (a_lpcstrFrom != null)
			{
				IEnumerator enumerator;
				char[] chArray1 = text2.ToCharArray();
				a_lpcstrFrom = a_lpcstrFrom.TrimEnd(chArray1);
				text2 = ":";
				char[] chArray2 = text2.ToCharArray();
				enumerator = a_lpcstrFrom.Split(chArray2).GetEnumerator();
				if (enumerator.MoveNext())
				{
					m_lWsId = Convert.ToInt32((string)enumerator.Current);
				}
				if (enumerator.MoveNext())
				{
					m_cstrDomain = (string)enumerator.Current;
				}
			}
		}

		public SYNEVELClientAddress(SYNEVELClientAddress a_rrcSrcAddress)
		{
			m_cstrDomain = a_rrcSrcAddress.m_cstrDomain;
			m_lWsId = a_rrcSrcAddress.m_lWsId;
		}

		public SYNEVELClientAddress(string a_lpcstrDomain, int a_lWsId)
		{
			m_cstrDomain = a_lpcstrDomain;
			m_lWsId = a_lWsId;
		}

		/// <summary>
		/// Requires the exact runtime type, so a derived instance never compares equal. Domains are
		/// compared ordinally, and two null domains count as equal.
		/// </summary>
		public override bool Equals(object a_Compare)
		{
			if ((a_Compare != null) && (a_Compare.GetType().Equals(typeof(SYNEVELClientAddress))))
			{
				SYNEVELClientAddress compare;
				compare = a_Compare as SYNEVELClientAddress;
				if ((compare.m_lWsId == m_lWsId) && string.Equals(compare.m_cstrDomain, m_cstrDomain))
					return true;
				return false;
			}
			return false;
		}

		/// <summary>
		/// Produces the "id:domain" form that the string constructor parses, so "12:abc"
		/// round-trips.
		/// </summary>
		public override string ToString()
		{
			return string.Format("{0}:{1}", m_lWsId, m_cstrDomain);
		}
	}
}
