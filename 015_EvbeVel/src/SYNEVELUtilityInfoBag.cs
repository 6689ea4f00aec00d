using System;
using System.Collections;

namespace EvbeVel
{
	public enum AddressType
	{
		From_Registry = 0,
		DNS_or_IP     = 1,
		Server_Name   = 2,
	}

	public class SYNEVELUtilityInfo
	{	
		public etUtilType m_Id;
		public string m_UtilDescription;

		public SYNEVELUtilityInfo(int a_ID, string a_Desc)
		{
			this.m_Id =(etUtilType)a_ID;
			this.m_UtilDescription = a_Desc;
		}
		public SYNEVELUtilityInfo(int a_ID) : this(a_ID, null)
		{
		}
		public SYNEVELUtilityInfo(string a_Desc)
		{
			this.m_Id =(etUtilType)(-1);
			this.m_UtilDescription = a_Desc;
		}
	}

	public class SYNEVELUtilityInfoBag
	{
		//List of utility infos.
		public ArrayList m_ListOfUtilInfos;
		
		//Number of Utilities currently in this bag
		protected int m_Count;

		public SYNEVELUtilityInfoBag()
		{
			m_ListOfUtilInfos = new ArrayList();
		}
		/// <summary>
		/// This function adds a Utility Info into the list of utility info.
		/// </summary>
		///<param name="a_UtilInfo">The Utility Info to be added</param>
		///<returns>(Error Code or Result Code).
		///- 0 = Result Code corresponding to success.
		///- Error Code >- 1 = Error Code corresponding to failure.
		///</returns >
		public int CMMAdd(SYNEVELUtilityInfo a_UtilInfo)
		{	
			m_ListOfUtilInfos.Add(a_UtilInfo);
			return(0);
		}

		/// <summary>
		/// This function removes a Utility Info from the utility info.
		/// </summary>
		///<param name="a_cmInfo">The Utility Info to be removed</param>
		///<returns>(Error Code or Result Code).
		///- 0 = Result Code corresponding to success.
		///- Error Code >- 1 = Error Code corresponding to failure.
		///</returns >
		public int CMMRemove(SYNEVELUtilityInfo a_cmInfo)
		{
			int iUt = (int)a_cmInfo.m_Id;
			int iItemIndex = CCGetItemIndex(iUt);
			if(iItemIndex == -1)
				return -80;

			m_ListOfUtilInfos.RemoveAt(iItemIndex);
			return 0;
		}

		public int CMMRemove(int a_Id)
		{			
			int iItemIndex = CCGetItemIndex(a_Id);
			if(iItemIndex == -1)
				return -80;

			m_ListOfUtilInfos.RemoveAt(iItemIndex);
			return 0;
		}
		/// <summary>
		/// This function searches for a Utility Info .
		/// </summary>
		///<param name="a_Id">The Id of the Utility Info to be Searched</param>
		///<returns>Element >-1 =  Element is found in the list
		///- Element = -1     =  Element is not found in the List.
		///</returns >
		public int SYNEVELFind(int a_Id)
		{
			return CCGetItemIndex(a_Id);
		}

		/// <summary>
		/// This function searches for a Utility Info .
		/// </summary>
		///<param name="a_Id">The Id of the Utility Info to be Searched</param>
		///<returns>true =  Element is found in the list
		///</returns >
		public bool SYNEVELIsUtil(int a_Id)
		{
			if(CCGetItemIndex(0) != -1)
				return true;
			return(CCGetItemIndex(a_Id) != -1);
		}
		/// <summary>
		/// This searches the list of utility infos for a given item.
		/// </summary>
		///<param name="a_Id">The Id of the Utility Info to be searched for within the bag</param>
		///<returns> Element Index if the Utility Info is found in the list
		///- -1 if it is not found in the List.
		///</returns >
		protected int CCGetItemIndex (int a_Id)
		{

			IEnumerator myEnumerator = m_ListOfUtilInfos.GetEnumerator();
			try
			{
				while ( myEnumerator.MoveNext() )
				{
					SYNEVELUtilityInfo rcUtInfo ;	
					rcUtInfo= myEnumerator.Current as SYNEVELUtilityInfo;

					if (((int)rcUtInfo.m_Id) ==  a_Id)
						return m_ListOfUtilInfos.IndexOf(rcUtInfo);
				}
			}
			catch(Exception )
			{
				return -1;
			}

			return -1;
		}
	}
}
