/*
 * Wraps one value or a group of two to five values so shares can be matched by content through
 * Equals. Grouped values are compared without regard to order, and a single value is compared by
 * its own Equals. ShareItem relies on this when it checks its compare list.
 */
using System;
using System.Collections;
using System.Net.Sockets;
using Logger;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;

namespace SYNEVEL.FileUtility
{
	public class ShareCompareObject
	{
		public ShareCompareObject(object a_O, object a_O2, object a_O3, object a_O4, object a_O5)
		{
			this.m_Value = new object[] { a_O, a_O2, a_O3, a_O4, a_O5 };
		}

		public ShareCompareObject(object a_O, object a_O2, object a_O3, object a_O4)
		{
			this.m_Value = new object[] { a_O, a_O2, a_O3, a_O4 };
		}

		public ShareCompareObject(object a_O, object a_O2, object a_O3)
		{
			this.m_Value = new object[] { a_O, a_O2, a_O3 };
		}

		public ShareCompareObject(object a_O1, object a_O2)
		{
			this.m_Value = new object[] { a_O1, a_O2 };
		}

		public ShareCompareObject(object a_O)
		{
			// Passing an object[] here makes this instance behave like the grouped constructors,
			// because Equals tests the runtime type of m_Value.
			this.m_Value = a_O;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool Equals(object a_O)
		{
			object[] array = null;
			object[] array2 = null;
			if (a_O.GetType().Equals(typeof(object[])))
			{
				array = (a_O as object[]);
			}
			else if (a_O.GetType().Equals(typeof(ShareCompareObject)))
			{
				array = ((a_O as ShareCompareObject).m_Value as object[]);
			}
			if (m_Value.GetType().Equals(typeof(object[])))
			{
				array2 = (m_Value as object[]);
			}
			if (array != null)
			{
				if (array2 == null)
				{
					return false;
				}
				if (array.Length != array2.Length)
				{
					return false;
				}
				// Requires equal lengths and each element of the other group to be found in this
				// one by its Equals, so (a, b) matches (b, a).
				for (int num2 = 0; num2 < array.Length; num2++)
				{
					if (!((IList)array2).Contains(array[num2]))
					{
						return false;
					}
				}
				return true;
			}
			// A single value is compared with the other's wrapped value, or with a_O itself when
			// a_O is not a ShareCompareObject; a grouped value never equals a single one.
			if (array2 == null)
			{
				ShareCompareObject other = a_O as ShareCompareObject;
				return m_Value.Equals(other != null ? other.m_Value : a_O);
			}
			return false;
		}

		private object m_Value;
	}
}
