/*
 * Holds name-and-address entries in a static list that XrdList refreshes through Find before each
 * read.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace IXVIRO.Helper
{
	[Serializable]
	public class XrdInfo
	{
		public String Name;
		public String IpAddr;
		public int Ordinal;
		public XrdInfo()
		{
			
		}
		/// <summary>
		/// Two values are equal when both are XrdInfo with the same Name and IpAddr, compared
		/// case-sensitively. Ordinal is ignored, which matches GetHashCode.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public new virtual bool Equals( object a, object b )
		{
			XrdInfo infoA = a as XrdInfo;
			XrdInfo infoB = b as XrdInfo;
			if( ( infoA != null ) && ( infoB != null ) )
			{
				if( ( infoA.Name.Equals( infoB.Name ) == true ) && ( infoA.IpAddr.Equals( infoB.IpAddr ) == true ) )
				{
					return true;
				}
			}
			return false;
		}
		
		public override int GetHashCode()
		{
			return ( this.Name + this.IpAddr ).GetHashCode();
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool Equals( object a )
		{
			return Equals( this, a );
		}		
	}
	public partial class XrdFinder
	{
		//--FIELDS--
		static private ArrayList m_AvailableList;
		
		static XrdFinder()
		{
			m_AvailableList = new ArrayList();
			Find();
		}
		
		static public ArrayList XrdList
		{
			get
			{
				Find();
				return m_AvailableList;
			}
		}

		
		/// <summary>
		/// Drops every entry whose name matches, ignoring case. i stays put after RemoveAt because
		/// the next item shifts into that slot, so for [A, a, B] and "A" only B remains.
		/// </summary>
		static private void Remove( String a_strName )
		{
			int i=0;

			//Search for and remove the instance
			if( 0 < m_AvailableList.Count )
			{
				do
				{
					if( ( (XrdInfo)m_AvailableList[i] ).Name.ToUpper().Equals( a_strName.ToUpper() ) == true )
					{
						m_AvailableList.RemoveAt(i);
						continue;
					}
					i++;

				} while( i < m_AvailableList.Count );
			}
		}
	}
}
