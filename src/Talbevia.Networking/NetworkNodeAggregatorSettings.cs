/*
 * Settings for a node built from a list of NetworkNodeFactory entries. Clone goes through the
 * protected copy constructor, which lets the base copy its own values and gives the copy a new
 * list built from Factories.Clone().
 */
using System.Collections.Generic;
using System.Linq;
using Talbevia.Common.Extensions;

namespace Talbevia.Networking
{
    public class NetworkNodeAggregatorSettings : NetworkNodeSettingsBase
    {
        protected NetworkNodeAggregatorSettings(NetworkNodeAggregatorSettings settings) : base(settings)
        {
            Factories = settings.Factories.Clone().ToList();
        }

        public NetworkNodeAggregatorSettings()
        {
        }

        public List<NetworkNodeFactory> Factories { get; set; }

        public override object Clone()
        {
            return new NetworkNodeAggregatorSettings(this);
        }
    }
}
