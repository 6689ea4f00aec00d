/*
 * Copies one NativeRecord into another by passing both raw pointers to Module1.aif.
 */
using System.Runtime.CompilerServices;

namespace NativeRefOps
{
	[NativeCppClass]
	internal struct NativeRecord
	{
		[SpecialName]
		public static unsafe void Copy(NativeRecord* destination, NativeRecord* source)
		{
			Module1.aif(destination, source);
		}
	}
}
