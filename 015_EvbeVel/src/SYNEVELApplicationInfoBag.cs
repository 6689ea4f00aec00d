using System;
using System.Collections;

namespace EvbeVel
{
	public class SYNEVELApplicationInfoBag
	{
		public ArrayList m_list;
		
		public SYNEVELApplicationInfoBag()
		{
			CCMInit();
		}
		/// <summary>
		///This function adds a client application into the application bag bag.
		/// </summary>
		///<param name="a_lpcstrFrom">The application name to be added</param>
		///<returns>(Error Code or Result Code).
		///- 0 = Result Code corresponding to success.
		///- Error Code >- 1 = Error Code corresponding to failure.
		///</returns >
		public int CCMAdd(string a_lpcstrFrom) 
		{
			SYNEVELApplicationInfo rcScAddr = new SYNEVELApplicationInfo(a_lpcstrFrom);
			int iItemIndex = CCGetItemIndex(rcScAddr);
			if(iItemIndex != -1)
			{
				m_list[iItemIndex] = rcScAddr;
			}
			else
			{
				m_list.Add(rcScAddr);
			}
			return 0;
		}

		/// <summary>
		/// This function adds a client application into the address bag.
		/// </summary>
		///<param name="a_cAppInfo">The client application to be added.
		///</param>
		///<returns>(Error Code or Result Code).
		///- 0 = Result Code corresponding to success.
		///- Error Code >- 1 = Error Code corresponding to failure.
		///</returns >
		public int CCMAdd(SYNEVELApplicationInfo a_cAppInfo) 
		{	

			int iItemIndex = CCGetItemIndex(a_cAppInfo);
			if(iItemIndex != -1)
			{
				m_list[iItemIndex] = a_cAppInfo;
			}
			else
			{
				m_list.Add(a_cAppInfo);
			}
			return 0;
		}

		/// <summary>
		///This function removes a client application from the address bag.
		/// </summary>
		///<param name="a_lpcstrFrom">The name of the client application to be removed.
		///</param>
		///<returns>(Error Code or Result Code).
		///- 0 = Result Code corresponding to success.
		///- Error Code >- 1 = Error Code corresponding to failure.
		///</returns >
		public int CCMRemove(string a_lpcstrFrom)
		{
			int iIndex;
			SYNEVELApplicationInfo rcScAppInfo = new SYNEVELApplicationInfo(a_lpcstrFrom);
			iIndex = CCGetItemIndex(rcScAppInfo);
			if(iIndex != -1)
			{
				m_list.RemoveAt(iIndex);
			}
			return 0;
		}

		/// <summary>
		///This function removes a client application from the address bag.
		/// </summary>
		///<param name="a_cAppInfo">The clients application Info to be removed.
		///</param>
		///<returns>(Error Code or Result Code).
		///- 0 = Result Code corresponding to success.
		///- Error Code >- 1 = Error Code corresponding to failure.
		///</returns >
		public int CCMRemove(SYNEVELApplicationInfo a_cAppInfo)
		{
			int iItemIndex = CCGetItemIndex(a_cAppInfo);
			if(iItemIndex == -1)
				return -80;
			
			m_list.RemoveAt(iItemIndex);
			return 0;
		}

		
		public SYNEVELApplicationInfo CCMGetItemByAppName(string a_lpcstrAppName)
		{
			IEnumerator myEnumerator = m_list.GetEnumerator();
			while ( myEnumerator.MoveNext() )
			{
				SYNEVELApplicationInfo rcScAppInfo ;	
				rcScAppInfo = myEnumerator.Current as  SYNEVELApplicationInfo;

				if (rcScAppInfo.m_strApplicationName.Equals(a_lpcstrAppName))
					return rcScAppInfo;
			}
			return null;
		}
		public SYNEVELApplicationInfo CCMGetItemByWindowText(string a_lpcstrWindowText)
		{
			IEnumerator myEnumerator = m_list.GetEnumerator();
			while ( myEnumerator.MoveNext() )
			{
				SYNEVELApplicationInfo rcScAppInfo ;	
				rcScAppInfo = myEnumerator.Current as  SYNEVELApplicationInfo;

				if (string.Equals(rcScAppInfo.m_strWindowText, a_lpcstrWindowText))
					return rcScAppInfo;
			}
			return null;
		}
		public SYNEVELApplicationInfo CCMGetItemByWindowHandle(string a_lpcstrWindowHandle)
		{
			IEnumerator myEnumerator = m_list.GetEnumerator();
			while ( myEnumerator.MoveNext() )
			{
				SYNEVELApplicationInfo rcScAppInfo ;	
				rcScAppInfo = myEnumerator.Current as SYNEVELApplicationInfo ;

				if (string.Equals(rcScAppInfo.m_strWindowHandle, a_lpcstrWindowHandle))
					return rcScAppInfo;
			}
			return null;
		}



		/// <summary>
		///This function returns the array index of the specified address within the 
		///address book.If there is no address found a value of -1 is returned to
		///signify this.
		/// </summary>
		///<param name="a_cAppInfo">The client application info to search for.
		///</param>
		///<returns>(Error Code or Result Code).
		///- 0 = Result Code corresponding to success.
		///- Error Code >- 1 = Error Code corresponding to failure.
		///</returns >
		private int CCGetItemIndex (SYNEVELApplicationInfo a_cAppInfo)
		{
			IEnumerator myEnumerator = m_list.GetEnumerator();
			while ( myEnumerator.MoveNext() )
			{
				SYNEVELApplicationInfo rcScAppInfo ;	
				rcScAppInfo = myEnumerator.Current as SYNEVELApplicationInfo;

				if (rcScAppInfo.m_strApplicationName.Equals(a_cAppInfo.m_strApplicationName) && 
					rcScAppInfo.m_strWindowText.Equals(a_cAppInfo.m_strWindowText) &&
					rcScAppInfo.m_strWindowHandle.Equals(a_cAppInfo.m_strWindowHandle ) )
					return m_list.IndexOf(rcScAppInfo);
			}

			return -1;
		}


		private int CCMInit()
		{
			m_list = new ArrayList();
			return 0;
		}
	}
}
