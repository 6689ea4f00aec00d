using System;
using System.Collections;

namespace EvbeVel
{

	public class SYNEVELAddressBag
	{
		public SYNEVELAddressBag()
		{
			m_Count = 0;
			CCMInit();
		}
		public SYNEVELAddressBag(SYNEVELAddressBag a_rrcSrcAddress)
		{
			m_Count = 0;
			CCMInit();
			CCMAdd(a_rrcSrcAddress);
			if (a_rrcSrcAddress != null)
				m_GroupList.AddRange(a_rrcSrcAddress.m_GroupList);
		}

		/// <summary>
		/// Add a new group to the AddressBag
		///</summary>
		///<param name="a_lGroupId">Group Id</param>
		///<returns>(Error Code or Result Code).
		///- 0 = Result Code corresponding to success.
		///- Error Code >- 1 = Error Code corresponding to failure.
		///</returns >
 
		public virtual int CCMAdd(SYNEVELGroup a_lGroupId) 
		{
			m_GroupList.Add(a_lGroupId);
			return 0;
		}

		/// <summary>
		///This function adds a clients into the address bag.
		/// </summary>
		///<param name="a_lpcstrFrom">The address should come in the form ID@DOMAIN</param>
		///<returns>(Error Code or Result Code).
		///- 0 = Result Code corresponding to success.
		///- Error Code >- 1 = Error Code corresponding to failure.
		///</returns >
		public virtual int CCMAdd(string a_lpcstrFrom) 
		{
			SYNEVELClientAddress  rcScAddr = new SYNEVELClientAddress(a_lpcstrFrom);
			CCMAdd(rcScAddr);
			return 0;
		}

		/// <summary>
		///This function adds a clients into the address bag.
		/// </summary>
		///<param name="a_lpcstrDomain">The domain name of the client</param>
		///<param name="a_lWsId">The workstation Id of the client</param>
		///<returns>(Error Code or Result Code).
		///- 0 = Result Code corresponding to success.
		///- Error Code >- 1 = Error Code corresponding to failure.
		///</returns >
		public virtual int CCMAdd(string a_lpcstrDomain, int a_lWsId) 
		{
			SYNEVELClientAddress  rcScAddr = new SYNEVELClientAddress(a_lpcstrDomain, a_lWsId);
			CCMAdd(rcScAddr);
			return 0;
		}
		/// <summary>
		/// This function adds a set of clients into the address bag.
		/// </summary>
		///<param name="a_rrcSrcAddressBag">The collection of addresses to be added</param>
		///<returns>(Error Code or Result Code).
		///- 0 = Result Code corresponding to success.
		///- Error Code >- 1 = Error Code corresponding to failure.
		///</returns >
		public virtual int CCMAdd(SYNEVELAddressBag a_rrcSrcAddressBag) 
		{
			if( a_rrcSrcAddressBag == null)
				return -41;			
			
			int          iResult;
            for (int i=0; i< a_rrcSrcAddressBag.m_list.Count;i++)
            {
                iResult = CCMAdd(a_rrcSrcAddressBag.m_list[i] as SYNEVELClientAddress);
			    if(0 != iResult)
				    return iResult;
            }
			return 0;
		}

		/// <summary>
		/// This function adds a client into the address bag.
		/// </summary>
		///<param name="a_rrcSrcAddress">The client address to be added.
		///</param>
		///<returns>(Error Code or Result Code).
		///- 0 = Result Code corresponding to success.
		///- Error Code >- 1 = Error Code corresponding to failure.
		///</returns >
		public virtual int CCMAdd(SYNEVELClientAddress a_rrcSrcAddress) 
		{
			SYNEVELClientAddress rcClientAddess = new SYNEVELClientAddress(a_rrcSrcAddress);		
			int                 iItemIndex = CCGetItemIndex(rcClientAddess);
			if(iItemIndex != -1)
			{
				m_list[iItemIndex] = rcClientAddess;
			}
			else
			{
				m_list.Add(rcClientAddess);
			}
			return 0;
		}
	
	    /// <summary>
		///This function adds a group into the address bag.
		/// </summary>
		///<param name="a_lGroupId">The Id of the group to be added</param>
		///<returns>(Error Code or Result Code).
		///- 0 = Result Code corresponding to success.
		///- Error Code >- 1 = Error Code corresponding to failure.
		///</returns >
		public virtual int CCMAddGroup(string a_lGroupId)
		{
			SYNEVELGroup rcGroup = new SYNEVELGroup(a_lGroupId);
			CCMAdd(rcGroup);
			return 0;
		}

		
		/// <summary>
		///This function removes a client from the address bag.
		/// </summary>
		///<param name="a_lpcstrDomain">The domain name of the Client address to be removed.
		///</param>
		///<param name="a_lWsId">The workstation Id of the Client address to be removed.
		///</param>
		///<returns>(Error Code or Result Code).
		///- 0 = Result Code corresponding to success.
		///- Error Code >- 1 = Error Code corresponding to failure.
		///</returns >
		public virtual int CCMRemove(string a_lpcstrDomain, int a_lWsId)
		{
			SYNEVELClientAddress rcScAddress = new SYNEVELClientAddress (a_lpcstrDomain, a_lWsId);
			return CCMRemove(rcScAddress);
		}
		/// <summary>
		///This function removes a client from the address bag.
		/// </summary>
		///<param name="a_rrcSrcAddress">The Client address to be removed.
		///</param>
		///<returns>(Error Code or Result Code).
		///- 0 = Result Code corresponding to success.
		///- Error Code >- 1 = Error Code corresponding to failure.
		///</returns >
		public virtual int CCMRemove(SYNEVELClientAddress a_rrcSrcAddress)
		{

			int iItemIndex = CCGetItemIndex(a_rrcSrcAddress);
			if(iItemIndex == -1)
				return -80;

			 m_list.RemoveAt(iItemIndex);
			return 0;
		}
		/// <summary>
		///This function empties the addressbag.
		/// </summary>
		public virtual int CCMClear()
		{
			m_list.Clear();			
			return 0;
		}
		/// <summary>
		///This function converts the address book  into the following format
		///// 
		/// Ext:Domain;Ext:Domain;Ext:Domain.... 
		/// This function also appends this address bag into a_cstrString
		/// </summary>
		public virtual int CCMToString(ref string ar_rcstrString)
		{
			IEnumerator myEnumerator = m_list.GetEnumerator();
			if ( myEnumerator.MoveNext() )
			{
				SYNEVELClientAddress rcScAddr ;	
				rcScAddr = myEnumerator.Current as SYNEVELClientAddress ;
				//Copying Entire string till the End
				ar_rcstrString = string.Format("{0}{1}:{2}", ar_rcstrString, rcScAddr.m_lWsId, rcScAddr.m_cstrDomain );
			}
			while (myEnumerator.MoveNext())
			{
				//Copying semi colon 
				ar_rcstrString = string.Format("{0};", ar_rcstrString);

				//Copying Extension
				SYNEVELClientAddress rcScAddr ;	
				rcScAddr = myEnumerator.Current as SYNEVELClientAddress ;
				//Copying Entire string till the End
				ar_rcstrString = string.Format("{0}{1}:{2}", ar_rcstrString, rcScAddr.m_lWsId, rcScAddr.m_cstrDomain );
			}	
			return 0;
		}

		/// <summary>
		///This function converts the address book  into the following format
		///// 
		/// Grp1;Grp2....
		/// This function also appends all the group names into a_cstrString
		/// </summary>
		public virtual int CCMToStringGrp(ref string ar_rcstrString)
		{
			IEnumerator myEnumerator = m_GroupList.GetEnumerator();
			if ( myEnumerator.MoveNext() )
			{
				SYNEVELGroup rcScAddr;	
				rcScAddr = myEnumerator.Current as SYNEVELGroup;
				//Copying Entire string till the End
				ar_rcstrString = string.Format("{0}{1}", ar_rcstrString, rcScAddr.m_sGroupID );
			}
			while (myEnumerator.MoveNext())
			{
				//Copying Group
				SYNEVELGroup rcScAddr ;	
				rcScAddr = myEnumerator.Current as SYNEVELGroup ;
				//Copying Entire string till the End
				ar_rcstrString = string.Format("{0};{1}", ar_rcstrString, rcScAddr.m_sGroupID );
			}	
			return 0;
		}

	
		/// <summary>
		///This function intializes the address bag.
		/// </summary>
		///<returns>(Error Code or Result Code).
		///- 0 = Result Code corresponding to success.
		///- Error Code >- 1 = Error Code corresponding to failure.
		///</returns >
		protected virtual int CCMInit()
		{
			m_list = new ArrayList();
			m_GroupList = new ArrayList();
			return 0;
		}

		/// <summary>
		///This function returns the array index of the specified address within the 
		///address book.If there is no address found a value of -1 is returned to
		///signify this.
		/// </summary>
		///<param name="a_cmClientAddress">The object_id address information to search for.
		///</param>
		///<returns>(Error Code or Result Code).
		///- 0 = Result Code corresponding to success.
		///- Error Code >- 1 = Error Code corresponding to failure.
		///</returns >
		protected virtual int CCGetItemIndex (SYNEVELClientAddress a_cmClientAddress)
		{
			IEnumerator myEnumerator = m_list.GetEnumerator();
			while ( myEnumerator.MoveNext() )
			{
				SYNEVELClientAddress rcScAddr ;	
				rcScAddr = myEnumerator.Current as SYNEVELClientAddress ;

				if (rcScAddr.m_cstrDomain.Equals(a_cmClientAddress.m_cstrDomain) && 
					rcScAddr.m_lWsId ==  a_cmClientAddress.m_lWsId)
				return m_list.IndexOf(rcScAddr);
			}
			return -1;
		}

		/// <summary>
		///This function returns the array index of the specified group within the 
		///address book.If there is no group found a value of -1
		///is returned to signify this.
		///</summary>
		///<param name="a_lpcstrGroup">The name of the group to search for
		///</param>
		///<returns>The index of the group, or -1 if it is not found.
		///</returns >
		protected virtual int CCGetIGroupIndex(string a_lpcstrGroup)
		{
			SYNEVELGroup rcGroup;
			IEnumerator myEnumerator = m_GroupList.GetEnumerator();
			while ( myEnumerator.MoveNext() )
			{
				rcGroup = myEnumerator.Current as SYNEVELGroup;
		
				if (rcGroup.m_sGroupID == a_lpcstrGroup)
					return m_GroupList.IndexOf(rcGroup);
			}
			return -1;
		}
		public ArrayList m_list;
		public ArrayList m_GroupList;
		//Number of clients currently in this bag
		protected int m_Count;
	}
}
