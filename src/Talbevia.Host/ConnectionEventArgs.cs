/*
 * Carries the remote IP address of a new connection as event arguments.
 */
using System;
using System.Net;
using Talbevia.Common;
using DotNetty.Transport.Channels;

namespace Talbevia
{
    public class ConnectionEventArgs : EventArgs
    {
        public static ConnectionEventArgs Create(IChannel channel)
        {
            if (channel == null)
                throw new ArgumentNullException(nameof(channel));
            // A remote address that TryGetInterNetworkAddress cannot turn into an IPAddress throws
            // NotSupportedException, so these arguments are never built without an address.
            if (!IPGlobal.TryGetInterNetworkAddress(channel.RemoteAddress, out var address))
                throw new NotSupportedException("Invalid IP address");
            return new ConnectionEventArgs(address);
        }

        public ConnectionEventArgs(IPAddress address)
        {
            Address = address;
        }

        public IPAddress Address { get; set; }
    }
}
