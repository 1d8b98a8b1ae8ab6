/*
 * Event data carrying a read-only snapshot of network endpoints.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace Talbevia.Infrastructure
{
    public class HostEndPointsEventArgs
    {
        public HostEndPointsEventArgs() : this(null)
        {
        }

        public HostEndPointsEventArgs(IEnumerable<EndPoint> endPoints)
        {
            // A null argument, as passed by the parameterless constructor, gives an empty list
            // rather than null. Items are copied, so the sender's later edits to its sequence
            // aren't seen.
            EndPoints = new List<EndPoint>(endPoints ?? Enumerable.Empty<EndPoint>());
        }


        public IReadOnlyCollection<EndPoint> EndPoints { get; }
    }
}
