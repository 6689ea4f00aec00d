/*
 * Callbacks for thumbnail and snapshot events and for client lookup, with fixed dispatch ids. Most
 * identify the sender by a raw sbyte pointer, so implementers must compile with unsafe code
 * enabled.
 */
using System.Runtime.InteropServices;

namespace EvbeVel
{
	public interface IScreenUtilOwner
	{
		[DispId(1)]
		unsafe void   OnThumbnailReceiveStart (sbyte* a_lpcstrFrom, int * ar_rhvndWindow);
		[DispId(2)]
		unsafe void OnThumbnailUpdated     (sbyte* a_lpcstrFrom);
		[DispId(3)]
		unsafe void OnThumbnailError       (sbyte* a_lpcstrFrom, int a_lErrorCode);
		[DispId(4)]
		unsafe void OnThumbnailReceiveStop (sbyte* a_lpcstrFrom);
		/// <summary>
		/// SizeParamIndex 2 tells the marshaler that a_DataLength, the third parameter, gives the
		/// byte count of a_Data.
		/// </summary>
		[DispId(5)]
		unsafe void OnThumbnailReceived    (sbyte* a_lpcstrFrom, [In, MarshalAs(UnmanagedType.LPArray, ArraySubType= UnmanagedType.U1, SizeParamIndex= 2)] byte* a_Data, int a_DataLength, void* a_lpScreenInfo);
		[DispId(6)]
		unsafe void OnSnapshotReceived     (sbyte* a_lpcstrFrom, [In, MarshalAs(UnmanagedType.LPArray, ArraySubType= UnmanagedType.U1, SizeParamIndex= 2)] byte* a_Data, int a_DataLength, void* a_lpScreenInfo);
		/// <summary>
		/// This overload of OnSnapshotReceived has a different signature and its own dispatch id,
		/// 7.
		/// </summary>
		[DispId(7)]
		unsafe short  OnSnapshotReceived (sbyte* a_lpcstrFrom,  int * ar_rhvndWindow);
		[DispId(8)]
		unsafe int WhoAmI(sbyte* a_czClientAddress);
		[DispId(9)]
		int GetClientInfo(SYNEVELClientAddress a_synevelAddress, ref SYNEVELClientInfo a_synevelClientInfo);

	}
}
