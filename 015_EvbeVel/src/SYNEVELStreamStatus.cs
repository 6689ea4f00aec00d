/*
 * Serializable stream status whose text form joins id, source and file with colons.
 */
using System;

namespace EvbeVel
{
	[Serializable]
	public class SYNEVELStreamStatus
	{
		public string szId;
		public string szSource;
		public string szFile;
		public int n;
		public override string ToString()
		{
			return String.Format("{0}:{1}:{2}", this.szId, this.szSource, this.szFile);
		}
	}
}
