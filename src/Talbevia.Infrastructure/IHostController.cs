/*
 * Declares the contract for driving a host: Initialize, StartHost and StopHost with async forms,
 * Terminate, and Dispose. Read-only collections show the host's endpoints and connected clients.
 * An event reports each change in state, clients or endpoints, and each break or failure.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;

namespace Talbevia.Infrastructure
{
	public interface IHostController : IDisposable
	{
		IReadOnlyCollection<EndPoint> HostEndPoints { get; }
		IReadOnlyCollection<HostClient> HostClients { get; }
		HostState HostState { get; }
		bool IsInitialized { get; }

		event EventHandler<HostErrorEventArgs> HostBroken;
		event EventHandler<HostClientEventArgs> HostClientConnected;
		event EventHandler<HostClientEventArgs> HostClientDisconnected;
		event EventHandler<HostClientsEventArgs> HostClientsUpdated;
		event EventHandler<HostEndPointsEventArgs> HostEndPointsUpdated;
		event EventHandler<HostErrorEventArgs> HostFailed;
		event EventHandler<HostStateEventArgs> HostStateChanged;

		void Initialize();
		void StartHost();
		Task StartHostAsync();
		void StopHost();
		Task StopHostAsync();
		void Terminate();
	}
}
