/*
 * Describes an 18-byte audio format header with fixed field offsets, suited to passing to
 * unmanaged code.
 */
using System.Runtime.InteropServices;
namespace NDxShHelper
{

	/// <summary>
	/// Explicit layout with Size 18 keeps the struct at 18 bytes; default alignment would pad it to
	/// 20.
	/// </summary>
	[StructLayout(
		LayoutKind.Explicit, Size = 18
		)]
	public struct WAVEFORMATEX
	{
		[FieldOffset(0)] public short wFormatTag;
		[FieldOffset(2)] public short nChannels;
		[FieldOffset(4)] public int nSamplesPerSec;
		[FieldOffset(8)] public int nAvgBytesPerSec;
		[FieldOffset(12)] public short nBlockAlign;
		[FieldOffset(14)] public short wBitsPerSample;
		[FieldOffset(16)] public short cbSize;

	}

}
