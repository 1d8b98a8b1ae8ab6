/*
 * Event data carrying a read-only snapshot of several HostClient objects.
 */
using System.Collections.Generic;
using System.Linq;

namespace Talbevia.Infrastructure
{
    public class HostClientsEventArgs
    {
        public HostClientsEventArgs() : this(null)
        {
        }

        public HostClientsEventArgs(IEnumerable<HostClient> clients)
        {
            // Items are copied into a new list, so later changes to the caller's sequence don't
            // show up here. Null, as passed by the parameterless constructor, gives an empty
            // collection.
            Clients = new List<HostClient>(clients ?? Enumerable.Empty<HostClient>());
        }


        public IReadOnlyCollection<HostClient> Clients { get; }
    }
}
