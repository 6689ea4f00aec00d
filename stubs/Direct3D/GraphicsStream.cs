// Stand-in for Managed DirectX (Microsoft.DirectX.GraphicsStream): the locked memory of a surface.
using System;

namespace Microsoft.DirectX
{
	public class GraphicsStream
	{
		public GraphicsStream(IntPtr data) { InternalData = data; }

		public IntPtr InternalData { get; private set; }
	}
}
