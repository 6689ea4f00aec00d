/*
 * Describes a share by path, name and an integer of access rights, plus a list of
 * ShareCompareObject values that can be added to and tested. Identity is by name alone: Equals
 * matches another ShareItem whose Name is equal as a case-sensitive string, ignoring path, rights
 * and compare list.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using Logger;

namespace SYNEVEL.FileUtility
{
	public class ShareItem : IShareItem
	{
		public ShareItem(string a_Path, string a_Name, int a_AccessRights, ShareCompareObject a_CompareItem)
		{
			// The name is checked here because Equals calls Name.Equals; the path is stored
			// unchecked.
			if (a_Name == null)
			{
				throw new ArgumentNullException("Name was NULL");
			}
			this.m_Path = a_Path;
			this.m_Name = a_Name;
			this.m_AccessRights = a_AccessRights;
			ArrayList arrayList = new ArrayList();
			this.m_CompareObjects = arrayList;
			// The list was just created, so this check always passes and the item is added, even
			// if it is null.
			if (!arrayList.Contains(a_CompareItem))
			{
				this.m_CompareObjects.Add(a_CompareItem);
			}
		}

		public ShareItem(string a_Path, string a_Name, int a_AccessRights)
		{
			if (a_Name == null)
			{
				throw new ArgumentNullException("Name was NULL");
			}
			this.m_Path = a_Path;
			this.m_Name = a_Name;
			this.m_AccessRights = a_AccessRights;
			this.m_CompareObjects = new ArrayList();
		}

		public void AddCompareObject(ShareCompareObject a_Object)
		{
			// Duplicates are judged by ShareCompareObject.Equals, so a group built from the same
			// values in another order is not added twice.
			if (!this.m_CompareObjects.Contains(a_Object))
			{
				this.m_CompareObjects.Add(a_Object);
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool ContainsCompareObject(ShareCompareObject a_Object)
		{
			return this.m_CompareObjects.Contains(a_Object);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool Equals(object a_Object)
		{
			// The exact type test means an instance of a subclass never compares equal, even when
			// it has the same name.
			if (a_Object != null && a_Object.GetType().Equals(typeof(ShareItem)))
			{
				return (a_Object as ShareItem).Name.Equals(this.Name);
			}
			return false;
		}

		public virtual string Path
		{
			get { return this.m_Path; } set { this.m_Path = value; }
		}

		public virtual string Name
		{
			get { return this.m_Name; } set { this.m_Name = value; }
		}

		public virtual int AccessRights
		{
			get { return this.m_AccessRights; } set { this.m_AccessRights = value; }
		}

		private ArrayList m_CompareObjects;

		private string m_Path;

		private string m_Name;

		private int m_AccessRights;
	}
}
