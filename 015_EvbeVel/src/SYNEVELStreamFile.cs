/*
 * Serializable file entry whose ToString gives "name : size", both kept as strings.
 */
using System;

namespace EvbeVel
{
	[Serializable]
	public class SYNEVELStreamFile
	{
		public string szFilename;
		public string szfileSize;
		public override string ToString()
		{
			return String.Format("{0} : {1}", this.szFilename, this.szfileSize);
		}
	}
}
