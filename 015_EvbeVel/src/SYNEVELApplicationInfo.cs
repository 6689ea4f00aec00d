/*
 * Serializable description of an application window holding its name, text, handle, display name
 * and process id.
 */
using System;

namespace EvbeVel
{
	[Serializable()]
	public partial class SYNEVELApplicationInfo
	{
		public string m_strApplicationName;
		public string m_strWindowText;
		public string m_strWindowHandle; 

		public string m_strName;
		public int m_iPID;

		public SYNEVELApplicationInfo(string a_strAppname, string a_strWindowText, string a_strHandle)
		{
			m_strApplicationName = a_strAppname;
			m_strWindowText = a_strWindowText;
			m_strWindowHandle = a_strHandle;
		}
		public SYNEVELApplicationInfo(string a_strAppname) : this(a_strAppname, string.Empty, string.Empty)
		{
		}
		public SYNEVELApplicationInfo()
		{
			
		}
		/// <summary>
		/// Shows m_strName, which no constructor sets, so it stays null until assigned.
		/// </summary>
		public override string ToString()
		{
			return m_strName;
		}
	}
}
