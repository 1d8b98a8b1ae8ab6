using System;
using Talbevia.Contracts.Attributes;
using Talbevia.Contracts.Extensions;

namespace Talbevia.Contracts.Handshake
{
    /// <summary>
    /// Sent to connect a client to a host; it is answered with Response.
    /// </summary>
    [Serializable]
    [Requestable(typeof(Response))]
    public class ConnectRequest
    {
        public ConnectRequest(ConnectNode client, ConnectNode host, TimeSpan timeout)
        {
            if (client == null)
            {
                throw new ArgumentNullException(nameof(client));
            }

            if (host == null)
            {
                throw new ArgumentNullException(nameof(host));
            }

            // A zero or negative timeout is rejected.
            if (timeout <= TimeSpan.Zero)
            {
                throw new ArgumentException(nameof(timeout));
            }

            Client = client;
            Host = host;
            Timeout = timeout;
        }

        public ConnectNode Client { get; }

        public ConnectNode Host { get; }

        /// <summary>
        /// Not checked; the default is zero.
        /// </summary>
        public TimeSpan Delay { get; set; }

        public TimeSpan Timeout { get; set; }

        public override string ToString()
        {
            return string.Format("{0}: {1} => {2} (timeout: {3}, delay: {4})", GetType().GetTypeName(), Client, Host,
                Timeout, Delay);
        }

        /// <summary>
        /// Reply naming the client and host that were connected.
        /// </summary>
        [Serializable]
        public class Response
        {
            public Response(ConnectNode client, ConnectNode host)
            {
                if (client == null)
                {
                    throw new ArgumentNullException(nameof(client));
                }

                if (host == null)
                {
                    throw new ArgumentNullException(nameof(host));
                }

                Client = client;
                Host = host;
            }

            public ConnectNode Client { get; }

            public ConnectNode Host { get; }

            public override string ToString()
            {
                return string.Format("{0}: {1} => {2}", GetType().GetTypeName(), Client, Host);
            }
        }
    }
}
