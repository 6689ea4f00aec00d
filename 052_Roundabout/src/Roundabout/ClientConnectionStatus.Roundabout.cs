/*
 * Connection states of a client; senders compare Status against these values.
 */
namespace Roundabout
{
    public enum ClientConnectionStatus
    {
        Offline = 0x00,
        Handshake = 0x01,
        Online = 0x02
    };
}
