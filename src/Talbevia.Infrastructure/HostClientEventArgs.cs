/*
 * Event data carrying a single HostClient, fixed at construction.
 */
using System;

namespace Talbevia.Infrastructure
{
    public class HostClientEventArgs
    {
        public HostClientEventArgs(HostClient client)
        {
            // Rejecting null here means Client is never null.
            if (client == null) throw new ArgumentNullException(nameof(client));
            Client = client;
        }

        public HostClient Client { get; }
    }
}
