/*
 * Serializable stream file list whose filetbl starts as an empty array, not null.
 */
using System;

namespace EvbeVel
{
	[Serializable]
	public class SYNEVELStreamFileList
	{
		public uint numberOfFiles;
		public SYNEVELStreamFile[] filetbl;
		
		public SYNEVELStreamFileList()
		{
			this.filetbl = new SYNEVELStreamFile[0];
		}
	}
}
