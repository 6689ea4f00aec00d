/*
 * Copies one NativeSegment into another by passing both raw pointers to Module1.air.
 */
using System.Runtime.CompilerServices;

namespace NativeValueOps
{
	[NativeCppClass]
	internal struct NativeSegment
	{
		[SpecialName]
		public static unsafe void Copy(NativeSegment* destination, NativeSegment* source)
		{
			Module1.air(destination, source);
		}
	}
}
