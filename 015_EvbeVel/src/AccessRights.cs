/*
 * Access rights with distinct power-of-two values, combinable as bit flags.
 */
namespace EvbeVel
{
	public enum AccessRights
	{
		Read    = 1,
		Write   = 2,
		Create  = 4,
		Remove  = 8,
		Execute = 16,
		List    = 32,
	}
}
