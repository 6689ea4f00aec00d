/*
 * Declares a text round-trip contract for data objects and the three targets a packet can be sent
 * to.
 */
using System;
using System.ServiceProcess;
using System.Diagnostics;
using EventLog = System.Diagnostics.EventLog;

namespace IXVIRO.Helper
{
	# region 

	public interface IStringData
	{
		String ToString();
		object FromString( String a_String );
	}	
	#endregion
	
	public enum ConnectionType
	{
		Local, 
		Remote, 
		Broadcast,
	}
}
