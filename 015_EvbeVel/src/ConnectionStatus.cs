/*
 * Four connection states, numbered from zero in declaration order.
 */
namespace EvbeVel
{
	public enum ConnectionStatus
	{Connected=0,Disconnected,Reconnected,Reconnecting};
}
