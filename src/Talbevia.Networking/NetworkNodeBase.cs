/*
 * Base for a one-shot network node. StartAsync runs the subclass's OnStartAsync once and publishes
 * its channel through the TaskCompletionSource that GetChannel exposes; StopAsync closes that
 * channel and runs OnStopAsync. One AsyncLock serializes start and stop. Once the source has any
 * outcome (a channel, a failure, or a cancellation from an early stop), the node refuses to start
 * again. InitChildPipeline builds each new channel's pipeline from the handler factories and puts
 * the default framing, sending and receiving handlers first unless the settings turn them off.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Talbevia.Common.Extensions;
using Talbevia.Common.Logging;
using Calnolin.Extensions;
using DotNetty.Transport.Channels;
using Nito.AsyncEx;

namespace Talbevia.Networking
{
    public abstract class NetworkNodeBase<TSettings> : INetworkNode where TSettings : class, INetworkNodeSettings
    {
        private readonly TaskCompletionSource<IChannel> _channelSource;
        private readonly AsyncLock _locker;

        protected abstract Task<IChannel> OnStartAsync();
        protected abstract Task OnStopAsync();
        protected NetworkNodeBase(TSettings settings, IList<Func<IChannelHandler>> handlers, Calnolin.Logging.ILogger logger)
        {
            if (settings == null) throw new ArgumentNullException(nameof(settings));
            if (handlers == null) throw new ArgumentNullException(nameof(handlers));

            // The node keeps its own clone of the settings, and a null logger falls back to one
            // named after the concrete type.
            Settings       = settings.Clone<TSettings>();
            Handlers       = new ReadOnlyCollection<Func<IChannelHandler>>(handlers);
            Logger         = logger ?? TalbeviaLogManager.WrapLogger(GetType().GetDisplayName());
            _locker        = new AsyncLock();
            _channelSource = new TaskCompletionSource<IChannel>();
        }

        public Calnolin.Logging.ILogger Logger { get; }

        protected IReadOnlyCollection<Func<IChannelHandler>> Handlers { get; }

        protected TSettings Settings { get; }

        /// <summary>
        /// async void with every stop error swallowed: Dispose returns before the stop finishes, so
        /// await StopAsync to wait for it or see its errors.
        /// </summary>
        public virtual async void Dispose()
        {
            Logger.Trace("Disposing...");
            try
            {
                await StopAsync();
            }
            catch
            {
            }
            Logger.Trace("Disposed");
        }

        public Task<IChannel> GetChannel()
        {
            return _channelSource.Task;
        }

        public async Task<IChannel> StartAsync()
        {
            using (await _locker.LockAsync())
            {
                Logger.Trace($"Starting... ({Settings.LocalEndPoint} => {Settings.RemoteEndPoint})");
                // A completed source means the node already started, failed or was stopped, so a
                // node is never started twice, even after a failed start.
                if (_channelSource.Task.IsCompleted)
                {
                    throw new InvalidOperationException("Network node cannot be reused");
                }

                try
                {
                    _channelSource.SetResult(await OnStartAsync());
                }
                catch (Exception ex)
                {
                    _channelSource.SetException(ex);
                    // The lock is already held and Nito's AsyncLock is not reentrant, so the stop
                    // runs without taking it again. The source already holds the failure, so only
                    // OnStopAsync runs.
                    await StopInternalAsync(false);
                    throw;
                }
                Logger.Trace("Started");
                return await _channelSource.Task;
            }
        }

        public async Task StopAsync()
        {
            await StopInternalAsync(true);
        }

        public virtual void InitChildPipeline(IChannelPipeline pipeline)
        {
            if(pipeline == null) throw new ArgumentNullException(nameof(pipeline));

            // The factories are called for every pipeline, so each channel gets its own handler
            // instances.
            List<IChannelHandler> handlers = Handlers.Select(h => h()).ToList();

            if (!Settings.IgnoreDefaultHandlers)
            {
                // Check if any handler will serve IO messages
                if(handlers.Any(h => h is MessageFramer))      throw new InvalidOperationException("No external message framers are supported");
                if(handlers.Any(h => h is MessageReceiver))    throw new InvalidOperationException("No external message receivers are supported");
                if(handlers.Any(h => h is MessageSender))      throw new InvalidOperationException("No external message senders are supported");

                // One PasswordManager clone is shared by this channel's sender and receiver; when
                // the clone is null, a manager built with Password.Empty is used.
                PasswordManager passwordManager = Settings.PasswordManager.Clone<PasswordManager>() ?? new PasswordManager(Talbevia.Common.Security.Password.Empty);
                // The three defaults are added before any user handler, so they sit nearer the
                // socket than all of them.
                pipeline.AddLast(nameof(MessageFramer),  new MessageFramer());
                pipeline.AddLast(nameof(MessageSender),  new MessageSender(passwordManager));
                pipeline.AddLast(nameof(MessageReceiver),new MessageReceiver(passwordManager));
            }

            // With IgnoreDefaultHandlers set, only these handlers are added and nothing checks
            // them for framers, senders or receivers.
            pipeline.AddLast(handlers.ToArray());
        }

        private async Task StopInternalAsync(bool acquireLock)
        {
            // The null resource lets the failed-start path run this under the lock it already
            // holds; using accepts a null disposable.
            using (acquireLock ? await _locker.LockAsync() : null)
            {
                Logger.Trace("Stopping...");
                Task<IChannel> channelTask = _channelSource.Task;
                if (channelTask.IsCompleted)
                {
                    if (channelTask.Status == TaskStatus.RanToCompletion)
                    {
                        IChannel channel = await channelTask;
                        // A channel that is already closed is not closed again.
                        if (channel.Open)
                        {
                            await channel.CloseAsync();
                        }
                    }
                }
                else
                {
                    // The node was never started: cancelling releases anyone waiting on GetChannel
                    // and makes a later StartAsync throw.
                    _channelSource.SetCanceled();
                }

                // This runs on every stop, including a stop before start or after a failed start,
                // so OnStopAsync must cope with nothing having been started.
                await  OnStopAsync();

                Logger.Trace("Stopped");
            }
        }
    }
}
