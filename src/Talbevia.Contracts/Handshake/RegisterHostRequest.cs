using System;
using Talbevia.Contracts.Attributes;
using Talbevia.Contracts.Extensions;

namespace Talbevia.Contracts.Handshake
{
    /// <summary>
    /// Registers a host node; it is answered with Response.
    /// </summary>
    [Serializable]
    [Requestable(typeof(Response))]
    public class RegisterHostRequest
    {
        public RegisterHostRequest(ConnectNode node)
        {
            if (node == null)
            {
                throw new ArgumentNullException(nameof(node));
            }

            Node = node;
        }

        /// <summary>
        /// An empty name that stands for any host name.
        /// </summary>
        public static string AnyName => string.Empty;

        public ConnectNode Node { get; }

        public override string ToString()
        {
            return string.Format("{0}: {1}", GetType().GetTypeName(), Node);
        }

        /// <summary>
        /// Reply carrying the registered node.
        /// </summary>
        [Serializable]
        public class Response
        {
            public Response(ConnectNode node)
            {
                if (node == null)
                {
                    throw new ArgumentNullException(nameof(node));
                }

                Node = node;
            }

            public ConnectNode Node { get; }

            public override string ToString()
            {
                return string.Format("{0}: {1}", GetType().GetTypeName(), Node);
            }
        }
    }
}
