using System;
using System.IO;
using System.Threading.Tasks;
using Talbevia.Common.Security;
using Talbevia.Core.Interop;
using Talbevia.Infrastructure.Settings;
using Talbevia.Models;
using Calnolin.Extensions;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;

namespace Talbevia
{
    /// <summary>
    /// A session of the viewer: the host's screen in the TerminalWindow that the Client's receive
    /// engine renders in, and the session's statistics beside it. A failure (a wrong password, a
    /// lost connection) is told to the user, and then the session ends.
    /// </summary>
    public partial class SessionWindow : IWindowProvider
    {
        private readonly ConnectionPropagator _propagator;
        private readonly string _hostName;
        private Client _client;
        private Password _password;

        public SessionWindow(ConnectionPropagator propagator, Connection connection)
        {
            InitializeComponent();

            _propagator = propagator;
            _hostName = connection.HostName;
            Title = _hostName;
            DataContext = propagator.DashboardStatsProvider;

            propagator.ConnectionPropagated += OnConnectionPropagated;
            Closed += async delegate
            {
                propagator.ConnectionPropagated -= OnConnectionPropagated;
                await StopAsync();
            };

            // A failure is told in a popup owned by this window, which it can own once shown.
            Loaded += delegate { Start(connection); };
        }

        IDisplayWindow IWindowProvider.Window => Terminal;

        private async void Start(Connection connection)
        {
            try
            {
                _password = connection.Password;
                _client = new Client(_propagator.CreateClientSettings(connection, this));
                _client.Failed += OnFailed;
                _propagator.DashboardStatsProvider.RegisterClient(_client);

                await _client.StartAsync();
            }
            catch (Exception exception)
            {
                Fail(exception);
            }
        }

        private async Task StopAsync()
        {
            var client = _client;
            _client = null;
            if (client == null)
            {
                return;
            }

            client.Failed -= OnFailed;
            _propagator.DashboardStatsProvider.UnregisterClient(client);
            await client.StopAsync();
            client.Free();
        }

        private void OnFailed(object sender, ErrorEventArgs e)
        {
            Dispatcher.InvokeAsync(() => Fail(e.GetException()));
        }

        private void Fail(Exception exception)
        {
            NotificationRequest.Raise(new Notification { Title = "Connection failed", Content = $"{_hostName}: {exception.GetSourceException().Message}" }, n => Close());
        }

        /// <summary>
        /// A connection to this host that is to restart the session; one that carries no password
        /// (not saved in the history) keeps the session's.
        /// </summary>
        private async void OnConnectionPropagated(object sender, ConnectionPropagatedEventArgs args)
        {
            if (args.Handled || !string.Equals(args.Connection.HostName, _hostName, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            args.Handled = true;
            BringToFront();

            if (string.IsNullOrEmpty(args.Connection.Password.Hash))
            {
                args.Connection.Password = _password;
            }

            await StopAsync();
            Start(args.Connection);
        }
    }
}
