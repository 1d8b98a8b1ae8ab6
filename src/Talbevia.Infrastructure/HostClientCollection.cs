/*
 * A serializable list of HostClient objects that adds no behavior; the second constructor copies a
 * sequence's items in order.
 */
using System;
using System.Collections.Generic;

namespace Talbevia.Infrastructure
{
    [Serializable]
    public class HostClientCollection : List<HostClient>
    {
        public HostClientCollection()
        {
        }

        public HostClientCollection(IEnumerable<HostClient> collection) : base(collection)
        {
        }
    }
}
