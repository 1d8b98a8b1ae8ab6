namespace Talbevia.Models
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.Composition;
    using System.Linq;
    using Calnolin.Extensions;
    using Common.Security;
    using Infrastructure.Settings;

    /// <summary>
    /// The hosts connected to before, one entry each, kept in the session settings' history: the
    /// last used first, at most SessionSettings.ConnectionsHistoryLimit of them, each with its
    /// password only when SavePassword is set.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class ConnectionsHistoryProvider : INotifyPropertyChanged
    {
        private readonly LocalSettingsProvider _settingsProvider;

        [ImportingConstructor]
        public ConnectionsHistoryProvider(LocalSettingsProvider settingsProvider)
        {
            _settingsProvider = settingsProvider;
            _settingsProvider.Loaded += delegate
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Connections)));
                Loaded?.Invoke();
            };
        }

        public event Action Loaded;

        public event PropertyChangedEventHandler PropertyChanged;

        public List<Connection> Connections => Session.ConnectionsHistory;

        private SessionSettings Session => _settingsProvider.Settings.Section<SessionSettings>();

        public bool TryGet(string hostName, out Connection connection)
        {
            connection = Connections.FirstOrDefault(c => IsSameHost(c, hostName));
            return connection != null;
        }

        /// <summary>
        /// The entry of the connection's host becomes a copy of it; a used (touched) connection is
        /// the last used from now.
        /// </summary>
        public void AddOrUpdate(Connection connection, bool touch)
        {
            if (touch)
            {
                connection.Time = DateTime.Now;
            }

            var entry = connection.Clone<Connection>();
            if (!entry.SavePassword)
            {
                entry.Password = Password.Empty;
            }

            Update(Connections.Where(c => !IsSameHost(c, connection.HostName)).Concat(new[] { entry }));
        }

        public void Remove(Connection connection)
        {
            Update(Connections.Where(c => !IsSameHost(c, connection.HostName)));
        }

        private static bool IsSameHost(Connection connection, string hostName)
        {
            return string.Equals(connection.HostName, hostName, StringComparison.OrdinalIgnoreCase);
        }

        private void Update(IEnumerable<Connection> connections)
        {
            Session.ConnectionsHistory = connections.OrderByDescending(c => c.Time).Take(SessionSettings.ConnectionsHistoryLimit).ToList();
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Connections)));
        }
    }
}
