/*
 * Keeps one shared, bindable collection of dashboard statistics in step with the DashboardUpdated
 * events of registered clients. RegisterClient subscribes a client, and each event passes its
 * stats to Update. Update matches the stats against existing entries by machine name and type,
 * then calls AddOrUpgrade on the dispatcher. UnregisterClient detaches the client and empties the
 * collection.
 */
using Talbevia.Contracts.DashboardStats;
using Calnolin.Extensions;
using JetBrains.Annotations;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Windows;

namespace Talbevia.Models
{
    /// <summary>
    /// The Shared creation policy gives MEF importers one common instance, so every registered
    /// client feeds the same Stats collection.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class DashboardStatsProvider : Calnolin.PropertyStorage
    {
        /// <summary>
        /// DefaultValueAction supplies the empty collection that Stats returns before anything is
        /// set.
        /// </summary>
        public static readonly Calnolin.IProperty StatsProperty = Calnolin.Property.Register(new Calnolin.Property<ObservableCollection<Contracts.DashboardStats.DashboardStats>>
        {
            Name = nameof(Stats),
            OwnerType = typeof(DashboardStatsProvider),
            DefaultValueAction = () => new ObservableCollection<Contracts.DashboardStats.DashboardStats>()
        });

        public ObservableCollection<Contracts.DashboardStats.DashboardStats> Stats
        {
            get { return (ObservableCollection<Contracts.DashboardStats.DashboardStats>)GetValue(StatsProperty); }
            set { SetValue(StatsProperty, value); }
        }

        private void OnDashboardChanged([NotNull] object sender, [NotNull] DashboardUpdatedEventArgs e)
        {
            Update(e.Stats);
        }

        public void RegisterClient([NotNull] Client client)
        {
            if (client == null) throw new ArgumentNullException(nameof(client));

            // WeakEventManager holds the subscription weakly, so the client's event does not keep
            // this provider alive.
            WeakEventManager<Client, DashboardUpdatedEventArgs>.AddHandler(client, nameof(client.DashboardUpdated), OnDashboardChanged);
        }

        public void UnregisterClient([NotNull] Client client)
        {
            if (client == null) throw new ArgumentNullException(nameof(client));

            WeakEventManager<Client, DashboardUpdatedEventArgs>.RemoveHandler(client, nameof(client.DashboardUpdated), OnDashboardChanged);

            // Stats is shared, so this also drops entries that other still-registered clients
            // reported.
            Dispatcher.SafeCall(() => Stats.Clear());
        }

        private bool IsStatsSimilar([NotNull] Contracts.DashboardStats.DashboardStats lhs, [NotNull] Contracts.DashboardStats.DashboardStats rhs)
        {
            if (lhs == null) throw new ArgumentNullException(nameof(lhs));
            if (rhs == null) throw new ArgumentNullException(nameof(rhs));

            // For example, "HOST-A" and "host-a" with equal Type count as the same entry.
            return string.Equals(lhs.MachineName, rhs.MachineName, StringComparison.InvariantCultureIgnoreCase) &&
                   lhs.Type == rhs.Type;
        }

        private void Update([NotNull] Contracts.DashboardStats.DashboardStats stats)
        {
            if (stats == null) throw new ArgumentNullException(nameof(stats));

            // The match predicate chooses the entry, and both the add factory and the upgrade
            // function yield the incoming stats object.
            Dispatcher.SafeCall(() => 
                Stats.AddOrUpgrade(s => IsStatsSimilar(s, stats), () => stats, s => stats));
        }

        private void Update([NotNull] DashboardStatsCollection collection)
        {
            if (collection == null) throw new ArgumentNullException(nameof(collection));

            // Each entry goes through the single-item overload, so each one gets its own null
            // check and match.
            collection.ForEach(Update);
        }
    }
}
