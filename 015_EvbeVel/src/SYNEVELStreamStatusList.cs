/*
 * Serializable list of stream statuses whose streams array starts empty, not null.
 */
using System;

namespace EvbeVel
{
	[Serializable]
	public class SYNEVELStreamStatusList
	{
		public uint numberOfStreams;
		public SYNEVELStreamStatus[] streams;
		
		public SYNEVELStreamStatusList()
		{
			streams = new SYNEVELStreamStatus[0];
		}
	}
}
