/*
 * What NatTool learned about the NAT in front of this host: the public address the server saw,
 * which must not be null, and whether local ports are kept.
 */
using System;
using System.Net;

namespace Talbevia.Communication.Handshake
{
    public class NatDescription
    {
        public NatDescription(IPAddress publicAddress, NatPortMapping portMapping)
        {
            if (publicAddress == null)
            {
                throw new ArgumentNullException(nameof(publicAddress));
            }

            PublicAddress = publicAddress;
            PortMapping = portMapping;
        }

        public NatPortMapping PortMapping { get; }

        public IPAddress PublicAddress { get; }
    }
}
