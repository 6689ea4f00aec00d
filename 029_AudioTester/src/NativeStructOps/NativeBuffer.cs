/*
 * Gives the four-byte NativeBuffer copy and release operations; each passes its raw pointers
 * straight to a Module1 routine.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace NativeStructOps
{
	[StructLayout(LayoutKind.Sequential, Size=4), NativeCppClass]
	internal struct NativeBuffer
	{
		[SpecialName]
		public static unsafe void Copy(NativeBuffer* destination, NativeBuffer* source)
		{
			Module1.anv(destination, source);
		}

		[SpecialName]
		public static unsafe void Release(NativeBuffer* instance)
		{
			Module1.anw(instance);
		}
	}
}
