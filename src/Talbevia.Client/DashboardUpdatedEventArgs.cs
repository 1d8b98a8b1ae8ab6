/*
 * Event data for a dashboard update, copying the given statistics, passed one by one or as an
 * array, into a new collection.
 */
using System;
using System.Linq;
using Talbevia.Contracts.DashboardStats;

namespace Talbevia
{
    public class DashboardUpdatedEventArgs : EventArgs
    {
        public DashboardUpdatedEventArgs(params DashboardStats[] stats)
        {
            Stats = new DashboardStatsCollection(stats.ToList());
        }

        public DashboardStatsCollection Stats { get; }
    }
}
