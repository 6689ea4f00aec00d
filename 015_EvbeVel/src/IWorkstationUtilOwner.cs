/*
 * Callbacks about application lists, starts, closes and blocking. The first three take raw sbyte
 * pointers, and the last two take managed values.
 */
using System.Runtime.InteropServices;

namespace EvbeVel
{
	public interface IWorkstationUtilOwner
	{
		[DispId(1)]
		unsafe void OnApplicationListReceived (sbyte* a_lpcstrFromDomain, int a_lFromID, sbyte* a_lpcstrAppList);
		[DispId(2)]
		unsafe void OnApplicationStarted      (sbyte* a_lpcstrAppName);
		[DispId(3)]
		unsafe void OnApplicationClosed       (sbyte* a_lpcstrAppName);
		[DispId(4)]
		void OnApplicationBlocked( string a_sAppName );
		/// <summary>
		/// The bool is marshaled as one byte.
		/// </summary>
		[DispId(5)]
		void OnIEBlockingModeChanged([MarshalAs(UnmanagedType.U1)] bool a_Blocked );
		
	}
}
