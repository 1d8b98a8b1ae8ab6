/*
 * Two kinds of stats report: Client (0) and Host (1).
 */
namespace Talbevia.Contracts.DashboardStats
{
    public enum DashboardStatsType
    {
        Client,
        Host
    }
}
