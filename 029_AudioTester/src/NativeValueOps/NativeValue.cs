/*
 * Copies one NativeValue into another by passing both raw pointers to Module1.ans.
 */
using System.Runtime.CompilerServices;

namespace NativeValueOps
{
	[NativeCppClass]
	internal struct NativeValue
	{
		[SpecialName]
		public static unsafe void Copy(NativeValue* destination, NativeValue* source)
		{
			Module1.ans(destination, source);
		}
	}
}
