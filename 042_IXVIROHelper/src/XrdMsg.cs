/*
 * Extends an entry description with a command text and a port.
 */
using System;

namespace IXVIRO.Helper
{
	[Serializable]
	public class XrdMsg : XrdInfo
	{
		public String Cmd;
		public int Port;		
	}
}
