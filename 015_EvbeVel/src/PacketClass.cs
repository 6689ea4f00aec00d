namespace EvbeVel
{
	/// <summary>Identifies the packet class.</summary>
	public enum PacketClass
	{
		SERVER = 0,
		CLIENT = 1,
		GUI = 2,
		WHITEBOARD = 3,
        LICENSE = 4
	}
}
