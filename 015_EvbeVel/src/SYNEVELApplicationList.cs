/*
 * SortedList read back by sorted position, with its keys and values returned as strings.
 */
using System;
using System.Collections;

namespace EvbeVel
{
	/// <summary>
	/// Summary description for SYNEVELApplicationList.
	/// </summary>
	[Serializable]
	public class SYNEVELApplicationList : SortedList
	{
		public SYNEVELApplicationList()
		{

		}
		/// <summary>
		/// Takes a position in key order, not a key, and gives null for a non-string value.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("AppTitle")]
		public string this[int iIndex]
		{
			get
			{
				return GetByIndex(iIndex) as string;
			}
		}

		public string get_AppName(int iIndex)
		{
				return GetKey(iIndex) as string;
		}
	}
}
