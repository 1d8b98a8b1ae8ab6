/*
 * A named list of DashboardStats, built either empty or as a copy of an existing sequence.
 */
using System.Collections.Generic;
using Talbevia.Contracts.DashboardStats;

namespace Talbevia
{
    public class DashboardStatsCollection : List<DashboardStats>
    {
        public DashboardStatsCollection()
        {
        }

        public DashboardStatsCollection(IEnumerable<DashboardStats> collection) : base(collection)
        {
        }
    }
}
