/*
 * Settings for the aggregating node: a list of node factories on top of the base settings, with a
 * copy constructor behind Clone.
 */
using System.Collections.Generic;
using System.Linq;
using Talbevia.Common.Extensions;
using Talbevia.Networking;

namespace Talbevia.Nodes
{
    internal class NetworkNodeAggregatorSettings : NetworkNodeSettingsBase
    {
        protected NetworkNodeAggregatorSettings(NetworkNodeAggregatorSettings settings) : base(settings)
        {
            Factories = settings.Factories.Clone().ToList();
        }

        /// <summary>
        /// Leaves Factories null, which the aggregator's constructor rejects.
        /// </summary>
        public NetworkNodeAggregatorSettings()
        { }


        public List<NetworkNodeFactory> Factories { get; set; }

        public override object Clone()
        {
            return new NetworkNodeAggregatorSettings(this);
        }
    }
}
