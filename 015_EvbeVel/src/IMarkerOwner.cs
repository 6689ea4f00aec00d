/*
 * A single int-returning callback, exposed as a dual COM interface.
 */
using System.Runtime.InteropServices;

namespace EvbeVel
{
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IMarkerOwner
	{
		int OnMarkerClosed();
	}
}
