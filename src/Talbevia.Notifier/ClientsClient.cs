using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Talbevia.Communication;
using Talbevia.Infrastructure;
using Talbevia.Networking;
using DotNetty.Transport.Channels;

namespace Talbevia.Notifier
{
    /// <summary>
    /// Connects back to the host controller's HostNotifierProcess and hands each list of clients
    /// it sends to the window.
    /// </summary>
    internal class ClientsClient : RemoteProcessClient
    {
        private readonly ClientsWindow _window;

        public ClientsClient(int port, ClientsWindow window) : base(port)
        {
            _window = window;
            Exit += command => Logger.Info("Exiting");
        }

        protected override IEnumerable<Func<IChannelHandler>> GetHandlers()
        {
            yield return () => new DataCallbackDelegateHandler<HostClientCollection>((context, clients) =>
            {
                _window.BeginInvoke(new Action(() => _window.ShowClients(clients)));
                return Task.CompletedTask;
            });
        }
    }
}
