/*
 * Groups a byte array with a length and a position as public fields, with no checks tying them
 * together.
 */
namespace Buffering
{
	internal class DataPacket
	{
		public byte[] Data;
    public int Length;
		public int Position;
	}
}
