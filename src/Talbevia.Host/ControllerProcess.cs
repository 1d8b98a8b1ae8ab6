/*
 * Runs a remote process and keeps it in step with a list of client destinations held on the host
 * side. UpdateDestinationsAsync compares the requested list with the list last sent. It queues a
 * remove command for each dropped client and an add command for each new one, then records the
 * result. All access to that list goes through one async lock. When the process closes, the list
 * is emptied, so the next update resends every client as an add.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Talbevia.Common.Extensions;
using Talbevia.Communication;
using Talbevia.Contracts;
using DotNetty.Transport.Channels;
using Nito.AsyncEx;

namespace Talbevia
{
    [DisplayName("Controller.Process")]
    class ControllerProcess : RemoteProcess
    {
        private const string ApplicationName = "Talbevia.Remote.exe";

        private readonly IList<ClientDescriptor> _clients;
        private readonly AsyncLock _clientsLock;
        private readonly IList<Func<IChannelHandler>> _handlers;

        public ControllerProcess(RemoteProcessSettings settings, IEnumerable<Func<IChannelHandler>> handlers)
            : base(ApplicationName, settings)
        {
            _clients = new List<ClientDescriptor>();
            _clientsLock = new AsyncLock();
            // A null handler sequence becomes an empty list, and a given sequence is copied once.
            _handlers = handlers?.ToList() ?? new List<Func<IChannelHandler>>();
        }
        protected override IEnumerable<Func<IChannelHandler>> GetHandlers()
        {
            return _handlers;
        }

        protected override void OnProcessClosed()
        {
            using (_clientsLock.Lock())
            {
                _clients.Clear();
            }
        }

        public async Task UpdateDestinationsAsync(IList<ClientDescriptor> clients)
        {
            if (clients == null) throw new ArgumentNullException(nameof(clients));

            using (await _clientsLock.LockAsync())
            {
                // Except uses ClientDescriptor equality and drops duplicates. For a current list
                // {A, B} and input {B, C}, A is removed and C is added, and nothing is sent for B.
                var addList = clients.Except(_clients).ToList();
                var removeList = _clients.Except(clients).ToList();

                foreach (var remove in removeList)
                {
                    _clients.Remove(remove);
                    var command = ClientCommand.Remove(remove);
                    await EnqueueDataAsync(command);
                }

                foreach (var add in addList)
                {
                    _clients.Add(add);
                    var command = ClientCommand.Add(add);
                    await EnqueueDataAsync(command);
                }
            }
        }
    }
}
