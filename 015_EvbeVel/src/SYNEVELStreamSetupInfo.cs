using System;
using System.Collections;
using Microsoft.Win32;

namespace EvbeVel
{
	/// <summary>
	/// Summary description for SYNEVELStreamSetupInfo.
	/// </summary>
	[Serializable]
	public class SYNEVELStreamSetupInfo
	{
		public string     source;             // MPEG SOURCE: TV, VGA ...
		public string     file;               // MPEG FILENAME
		public SortedList prefsList;          // Bit Rate
	}

}
