using System;
using System.Collections.Generic;

namespace IXVIRO.Objects
{
	/// <summary>
	/// Named values to set or remove, and how far they reach (see IPropertyBag).
	/// </summary>
	[Serializable]
	public class PropertyBag : IPropertyBag
	{
		private List<KeyValuePair<string, object>> m_Properties = new List<KeyValuePair<string, object>>();
		private bool m_bVisibleToAll = false;
		private bool m_bInherit = true;
		private bool m_bSessionsInherit = false;

		public void Add(string a_strName, object a_Value)
		{
			SetProperty(a_strName, a_Value);
		}

		public void SetProperty(string a_strName, object a_Value)
		{
			m_Properties.RemoveAll(delegate(KeyValuePair<string, object> p) { return p.Key == a_strName; });
			m_Properties.Add(new KeyValuePair<string, object>(a_strName, a_Value));
		}

		public bool VisibleToAll
		{
			get { return m_bVisibleToAll; }
			set { m_bVisibleToAll = value; }
		}

		public bool Inherit
		{
			get { return m_bInherit; }
			set { m_bInherit = value; }
		}

		public bool SessionsInherit
		{
			get { return m_bSessionsInherit; }
			set { m_bSessionsInherit = value; }
		}

		internal List<KeyValuePair<string, object>> Properties
		{
			get { return m_Properties; }
		}
	}
}
