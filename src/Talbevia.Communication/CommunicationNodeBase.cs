/*
 * Base for a node that owns one network node and wraps a fixed start and stop sequence around it.
 * StartAsync first builds the network node through the subclass's CreateNetworkNode. It then runs
 * OnStartingAsync, starts the node, and runs OnStartedAsync. StopAsync mirrors this, calling
 * OnStoppingAsync and OnStoppedAsync around stopping the node. NetworkNode is set only by
 * StartAsync, so StopAsync and Dispose need a prior start.
 */
using System;
using System.Threading.Tasks;
using Talbevia.Common.Logging;
using Talbevia.Networking;
using Calnolin.Extensions;
using Calnolin.Logging;

namespace Talbevia.Communication
{
    public abstract class CommunicationNodeBase : ICommunicationNode, IDisposable
    {
        protected CommunicationNodeBase()
        {
            Logger = TalbeviaLogManager.WrapLogger(GetType());
        }

        protected ILogger Logger { get; }

        protected INetworkNode NetworkNode { get; private set; }

        public virtual async Task StartAsync()
        {
            Logger.Trace("Starting...");

            // A new node is built on every start, so an OnStartingAsync override can already reach
            // it, although it has not started yet.
            NetworkNode = CreateNetworkNode();

            await OnStartingAsync();

            Logger.Trace("Starting network node...");

            await NetworkNode.StartAsync();

            await OnStartedAsync();

            Logger.Trace("Started");
        }

        public virtual async Task StopAsync()
        {
            Logger.Trace("Stopping...");

            await OnStoppingAsync();

            Logger.Trace("Stopping network node...");

            await NetworkNode.StopAsync();

            await OnStoppedAsync();

            Logger.Trace("Stopped");
        }

        /// <summary>
        /// Called once per StartAsync, before any hook runs; the node it returns is what StartAsync
        /// and StopAsync drive and what Dispose frees.
        /// </summary>
        protected abstract INetworkNode CreateNetworkNode();

        protected virtual void OnDispose()
        {
        }

        protected virtual void OnSetLogger(ILogger logger)
        {
        }

        protected virtual Task OnStartedAsync()
        {
            return Task.CompletedTask;
        }

        protected virtual Task OnStartingAsync()
        {
            return Task.CompletedTask;
        }

        protected virtual Task OnStoppedAsync()
        {
            return Task.CompletedTask;
        }

        protected virtual Task OnStoppingAsync()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Async void: callers cannot await disposal, and any failure in stop, free or OnDispose is
        /// swallowed so "Disposed" is always logged. A failed stop still frees what the node holds.
        /// </summary>
        public virtual async void Dispose()
        {
            Logger.Trace("Disposing...");

            try
            {
                try
                {
                    await StopAsync();
                }
                finally
                {
                    NetworkNode.Free();

                    OnDispose();
                }
            }
            catch
            {
            }

            Logger.Trace("Disposed");
        }
    }
}
