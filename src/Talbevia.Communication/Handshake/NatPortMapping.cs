/*
 * PortPreservation only when every probed public port equalled its local port.
 */
namespace Talbevia.Communication.Handshake
{
    public enum NatPortMapping
    {
        Unknown = 0x0,
        PortPreservation = 0x1
    }
}
