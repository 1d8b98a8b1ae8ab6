/*
 * Runs one background loop that owns a host and a notifier process, both created on demand through
 * AsyncLazyEx and kept together in a HostContainer. Start and stop requests become Command objects
 * placed in a BlockingCollection, and each caller awaits that command's TaskCompletionSource,
 * which the loop completes once it has processed the command. Between commands the loop polls the
 * host's local endpoints and active connections, publishes changes through events and passes the
 * client list to the notifier. Errors from starting the host move the state to Broken and are
 * retried; other errors move it to Failed. Initialize must have run before any command is
 * accepted, and Dispose stops the loop and cancels queued commands.
 */
using Talbevia.Common;
using Talbevia.Common.Logging;
using Talbevia.Common.Threading;
using Talbevia.Communication;
using Talbevia.Interaction;
using Calnolin.Extensions;
using Calnolin.Logging;
using Nito.AsyncEx;
using Nito.AsyncEx.Synchronous;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace Talbevia.Infrastructure
{
    /// <summary>
    /// Subclasses only supply CreateHost; state read by callers and written by the loop thread is
    /// guarded by _locker, while the loop's lifecycle and enqueuing are guarded by _commandsLock.
    /// </summary>
    public abstract class HostController : IHostController, IDisposable
    {
        #region Constructors

        /// <summary>
        /// Every collection and the loop task are built before Initialize can run, because the loop
        /// uses them at once; when initializeInConstructor is false, Initialize must be called
        /// before StartHost or StopHost, or they throw OperationCanceledException.
        /// </summary>
        protected HostController(ILogger logger, bool initializeInConstructor)
        {
            if (logger == null)
            {
                throw new ArgumentNullException(nameof(logger));
            }

            Logger = TalbeviaLogManager.WrapLogger(logger, nameof(HostController));

            _locker = new object();
            _endPoints = new List<EndPoint>();
            _clients = new List<HostClient>();
            _commands = new BlockingCollection<Command>();
            _commandsLock = new AsyncLock();
            // The loop body is OnThreadProc, and it does not start until Initialize calls Run.
            _commandsTask = new CancellableTask(OnThreadProc);
            
            if (initializeInConstructor)
            {
                Initialize();
            }
        }

        #endregion

        #region Properties

        public IReadOnlyCollection<HostClient> HostClients
        {
            get
            {
                // A copy: the loop goes on changing the list while callers read it.
                lock (_locker)
                {
                    return _clients.ToList();
                }
            }
            // The new list is compared item by item with the stored one, so HostClientsUpdated is
            // raised only on a real change, and only after the lock is released.
            private set
            {
                // One snapshot is taken so that the stored list and the event arguments hold the
                // same items even if the source changes later.
                var clients = value.ToList();

                lock (_locker)
                {
                    if (_clients.ItemsEqual(clients))
                    {
                        return;
                    }

                    _clients.Set(clients);
                }

                FireClientsUpdated(clients);
            }
        }

        public IReadOnlyCollection<EndPoint> HostEndPoints
        {
            get
            {
                lock (_locker)
                {
                    return _endPoints.ToList();
                }
            }
            // Uses the same compare-then-raise pattern as HostClients, so HostEndPointsUpdated is
            // raised only when the endpoint list differs.
            private set
            {
                var endPoints = value.ToList();

                lock (_locker)
                {
                    if (_endPoints.ItemsEqual(endPoints))
                    {
                        return;
                    }

                    _endPoints.Set(endPoints);
                }

                FireEndPointsUpdated(endPoints);
            }
        }

        public HostState HostState
        {
            get
            {
                lock (_locker)
                {
                    return _hostState;
                }
            }
            // Setting the current value again does nothing; a change raises HostStateChanged
            // outside the lock and is logged as an error only for Failed.
            private set
            {
                HostState oldState, newState;

                lock (_locker)
                {
                    oldState = _hostState;

                    if (_hostState == value)
                    {
                        return;
                    }

                    _hostState = newState = value;
                }

                FireStateChanged(oldState, newState);

                var message = $"Host state is changed ({oldState} => {newState})";
                if (newState == HostState.Failed)
                {
                    Logger.Error(message);
                }
                else
                {
                    Logger.Trace(message);
                }
                
            }
        }

        /// <summary>
        /// True while the loop task runs, whether or not a host has been started.
        /// </summary>
        public bool IsInitialized => _commandsTask.IsRunning;

        protected ILogger Logger { get; }

        #endregion

        #region Events [IHostController]

        public event EventHandler Disposed;

        public event EventHandler Disposing;

        public event EventHandler<HostErrorEventArgs> HostBroken;

        public event EventHandler<HostClientEventArgs> HostClientConnected;

        public event EventHandler<HostClientEventArgs> HostClientDisconnected;

        public event EventHandler<HostClientsEventArgs> HostClientsUpdated;

        public event EventHandler<HostEndPointsEventArgs> HostEndPointsUpdated;

        public event EventHandler<HostErrorEventArgs> HostFailed;

        public event EventHandler<HostStateEventArgs> HostStateChanged;

        #endregion

        #region Destructor

        /// <summary>
        /// Reached only when Dispose was never called, because Dispose suppresses finalization.
        /// </summary>
        ~HostController()
        {
            Dispose();
        }

        #endregion

        #region Methods [IHostController]

        /// <summary>
        /// Blocks until the loop has handled the command; WaitAndUnwrapException rethrows the
        /// original exception instead of an AggregateException.
        /// </summary>
        public void StartHost()
        {
            StartHostAsync().WaitAndUnwrapException();
        }

        /// <summary>
        /// A start that fails with a recoverable error still completes this task normally; the
        /// failure shows up only as the Broken state and the HostBroken event.
        /// </summary>
        public Task StartHostAsync()
        {
            return EnqueueCommandAsync(new StateCommand(HostState.Started));
        }

        public void StopHost()
        {
            StopHostAsync().WaitAndUnwrapException();
        }

        public Task StopHostAsync()
        {
            return EnqueueCommandAsync(new StateCommand(HostState.Stopped));
        }

        #endregion

        #region Methods [IDisposable]

        /// <summary>
        /// The order matters: CompleteAdding makes later enqueues throw and makes the loop skip
        /// polling, OnDispose then lets subclasses clean up, and Terminate stops the loop and
        /// cancels commands that are still queued.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);

            Event.InvokeSafe(Disposing, this);

            _commands.CompleteAdding();

            OnDispose();

            Terminate();

            Event.InvokeSafe(Disposed, this);
        }

        #endregion

        #region Methods

        // ReSharper disable once MemberCanBeProtected.Global
        public void Initialize()
        {
            // Taking the lock that EnqueueCommandAsync also takes keeps a concurrent enqueue from
            // seeing a half-started loop; a second call does nothing.
            using (_commandsLock.Lock())
            {
                if (_commandsTask.IsRunning)
                {
                    return;
                }

                _commandsTask.Run();
            }
        }

        // ReSharper disable once MemberCanBeProtected.Global
        public void Terminate()
        {
            // The queue is drained under the same lock that EnqueueCommandAsync holds while
            // adding, so no command can be added while draining is in progress.
            using (_commandsLock.Lock())
            {
                _commandsTask.Stop();
                CompleteCommands();
            }
        }

        /// <summary>
        /// Only the address is known here; host names are resolved later, during client polling.
        /// </summary>
        private void OnClientConnected(object sender, EventArgs e)
        {
            var args = new HostClientEventArgs(new HostClient(((ConnectionEventArgs)e).Address));
            Event.InvokeSafe(HostClientConnected, this, args);
        }

        private void OnClientDisconnected(object sender, EventArgs e)
        {
            var args = new HostClientEventArgs(new HostClient(((ConnectionEventArgs)e).Address));
            Event.InvokeSafe(HostClientDisconnected, this, args);
        }

        private void OnHostFailed(object sender, EventArgs e)
        {
            // The task is not awaited; the restart runs later on the loop thread, in queue order.
            EnqueueCommandAsync(new RestartCommand());
        }

        #endregion

        #region Methods [Abstract]

        /// <summary>
        /// Called each time the lazy host is created, so after every reset a fresh Host instance is
        /// built.
        /// </summary>
        protected abstract Host CreateHost();

        #endregion

        #region Methods [Virtual]

        protected virtual void OnDispose()
        {
        }

        #endregion

        #region Methods [Private]

        /// <summary>
        /// Cancels each queued command's task so callers awaiting StartHostAsync or StopHostAsync
        /// do not wait forever.
        /// </summary>
        private void CompleteCommands()
        {
            while (_commands.TryTake(out var command))
            {
                command.TaskSource.TrySetCanceled();
            }
        }

        private async Task EnqueueCommandAsync(Command command)
        {
            if (command == null)
            {
                throw new ArgumentNullException(nameof(command));
            }

            // Checking IsRunning and adding happen under one lock, so a command is never queued to
            // a loop that has already stopped; the wait for the result happens outside the lock so
            // that other callers are not blocked.
            using (await _commandsLock.LockAsync().ConfigureAwait(false))
            {
                if (!_commandsTask.IsRunning)
                {
                    throw new OperationCanceledException();
                }

                _commands.Add(command);
            }

            await command.TaskSource.Task.ConfigureAwait(false);
        }

        private void FireBroken(Exception exception)
        {
            Event.InvokeSafe(HostBroken, this, new HostErrorEventArgs(exception, recoverable: true));
        }

        private void FireClientsUpdated(IEnumerable<HostClient> clients)
        {
            Event.InvokeSafe(HostClientsUpdated, this, new HostClientsEventArgs(clients));
        }

        private void FireEndPointsUpdated(IEnumerable<EndPoint> endPoints)
        {
            Event.InvokeSafe(HostEndPointsUpdated, this, new HostEndPointsEventArgs(endPoints));
        }

        private void FireFailed(Exception exception)
        {
            Event.InvokeSafe(HostFailed, this, new HostErrorEventArgs(exception, recoverable: false));
        }

        private void FireStateChanged(HostState oldState, HostState newState)
        {
            Event.InvokeSafe(HostStateChanged, this, new HostStateEventArgs(oldState, newState));
        }

        private async Task<Host> OnCreateHostAsync()
        {
            var host = CreateHost();
            // Handlers are attached before StartAsync, and they are removed again if starting
            // fails.
            host.Failed += OnHostFailed;
            host.ClientConnected += OnClientConnected;
            host.ClientDisconnected += OnClientDisconnected;

            try
            {
                await host.StartAsync();
            }
            catch (Exception e)
            {
                // The host that could not start is let go, handlers and all, so that the retries
                // don't pile up hosts.
                host.Failed -= OnHostFailed;
                host.ClientConnected -= OnClientConnected;
                host.ClientDisconnected -= OnClientDisconnected;
                host.Free();

                // Wrapping the error marks it as recoverable for IsRecoverable, which leads to the
                // Broken state and a later retry instead of Failed.
                throw new HostBrokenException(e);
            }

            return host;
        }

        private async Task<HostNotifierProcess> OnCreateNotifierAsync()
        {
            var settings = new RemoteProcessSettings
            {
                SessionId = (uint)SessionMonitor.GetActiveSessionId()
            };

            var notifier = new HostNotifierProcess(settings);
            await notifier.StartAsync();

            return notifier;
        }

        private async Task OnDestroyHostAsync(Host host)
        {
            if (host != null)
            {
                // Handlers are removed before stopping, so a Failed event raised while the host
                // shuts down does not queue a restart.
                host.Failed -= OnHostFailed;
                host.ClientConnected -= OnClientConnected;
                host.ClientDisconnected -= OnClientDisconnected;

                await host.StopAsync();
                
                host.Free();
            }
        }

        private async Task OnDestroyNotifierAsync(HostNotifierProcess notifier)
        {
            await notifier.StopAsync();
            notifier.Free();
        }

        private async Task OnThreadProc(CancellationToken token)
        {
            Logger.Trace("Started");

            MutexWrapper mutex = null;
            HostContainer container = null;

            try
            {
                // Neither the host nor the notifier is created here; CreateOrGetValueAsync or
                // ExecuteAsync create them later, and the reset methods call the destroy
                // callbacks.
                var host = new AsyncLazyEx<Host>(OnCreateHostAsync, OnDestroyHostAsync);
                var notifier = new AsyncLazyEx<HostNotifierProcess>(OnCreateNotifierAsync, OnDestroyNotifierAsync);

                container = new HostContainer(host, notifier);

                // SetState also empties the endpoint list; the two events are raised directly
                // because the setters would skip them when the stored lists are already empty.
                SetState(HostState.Stopped);
                FireEndPointsUpdated(Enumerable.Empty<EndPoint>());
                FireClientsUpdated(Enumerable.Empty<HostClient>());

                while (!token.IsCancellationRequested)
                {
                    try
                    {
                        if (mutex == null)
                        {
                            // The mutex is created inside the try block, so a failure here is
                            // handled like any other error and creation is retried on the next
                            // pass.
                            mutex = new MutexWrapper(MutexId.Host);
                        }

                        // While the mutex is not acquired, no command is processed and nothing is
                        // polled; queued commands wait, and the loop checks again every
                        // AwaitTimeout.
                        if (!mutex.Acquired)
                        {
                            await Task.Delay(AwaitTimeout, token);
                            continue;
                        }

                        // While Broken, TryTake waits up to 10000 ms, so recovery attempts come at
                        // most about every 10 seconds unless a command arrives; otherwise polling
                        // runs about every 1000 ms.
                        var timeout = HostState == HostState.Broken ? RecoverTimeout : CommandTimeout;
                        // When the token is canceled, TryTake throws OperationCanceledException,
                        // which the catch turns into a re-check of the loop condition.
                        if (_commands.TryTake(out var command, timeout, token))
                        {
                            await ProcessCommandAsync(container, command);
                        }

                        // After Dispose has called CompleteAdding, recovery and polling are
                        // skipped, and the loop only waits for Terminate to cancel the token.
                        if (_commands.IsAddingCompleted)
                        {
                            continue;
                        }

                        if (HostState == HostState.Broken)
                        {
                            // Recovery creates the host again; if this throws another
                            // HostBrokenException, the state stays Broken and the next try comes
                            // after RecoverTimeout.
                            await container.Host.CreateOrGetValueAsync();
                            SetState(HostState.Started);
                        }

                        // Polling runs after each command or TryTake timeout; without a host both
                        // updates publish empty lists.
                        await UpdateEndPointsAsync(container);
                        await UpdateClientsAsync(container);
                    }
                    catch (Exception e)
                    {
                        // This covers cancellation from Task.Delay and TryTake, which only returns
                        // control to the loop condition.
                        if (e is OperationCanceledException)
                        {
                            continue;
                        }

                        // A Failed state does not end the loop; it stays Failed until a command or
                        // a recovery sets another state.
                        if (IsRecoverable(e))
                        {
                            SetState(HostState.Broken);
                            FireBroken(e);
                        }
                        else
                        {
                            SetState(HostState.Failed);
                            FireFailed(e);
                        }

                        // The host and the notifier are released after any error, so the next
                        // creation starts from scratch.
                        await container.ResetSafeAsync();
                    }
                }
            }
            finally
            {
                Logger.Trace("Stopping...");

                // Commands still queued when the loop ends are canceled, not left pending.
                CompleteCommands();

                if (container != null)
                {
                    await container.ResetSafeAsync();
                }

                // Failed is kept so that observers can still see why the host went down; any other
                // state ends as Stopped.
                if (HostState != HostState.Failed)
                {
                    SetState(HostState.Stopped);
                }

                mutex.Free();

                Logger.Trace("Stopped");
            }
        }

        /// <summary>
        /// A command's task ends with true on success, false on a recoverable error or the
        /// exception itself otherwise; the error is then rethrown so the loop can set Broken or
        /// Failed.
        /// </summary>
        private async Task ProcessCommandAsync(HostContainer container, Command command)
        {
            if (command == null)
            {
                throw new ArgumentNullException(nameof(command));
            }

            try
            {
                switch (command)
                {
                    case StateCommand stateCommand:
                    {
                        switch (stateCommand.ToState)
                        {
                            case HostState.Started:
                            {
                                // An existing host is reused, so a second start command only sets
                                // the state again.
                                await container.Host.CreateOrGetValueAsync();
                                SetState(HostState.Started);
                                break;
                            }

                            case HostState.Stopped:
                            {
                                // Both the host and the notifier are torn down, so clients and
                                // endpoints are emptied on the next poll.
                                await container.ResetAsync();
                                SetState(HostState.Stopped);
                                break;
                            }

                            default:
                            {
                                throw new NotSupportedException("State transform is not supported");
                            }
                        }
                        break;
                    }

                    case RestartCommand _:
                    {
                        // After a reset the host is created again only when the state is Started;
                        // in Broken state the loop's recovery creates it, and in Stopped state it
                        // stays down.
                        await container.ResetAsync();

                        if (HostState == HostState.Started)
                        {
                            await container.Host.CreateOrGetValueAsync();
                        }
                        break;
                    }

                    default:
                    {
                        throw new NotSupportedException("Command is not supported");
                    }
                }
            }
            catch (Exception e)
            {
                if (IsRecoverable(e))
                {
                    command.SetResult(false);
                }
                else
                {
                    command.SetException(e);
                }

                throw;
            }

            command.SetResult(true);
        }

        private static bool IsRecoverable(Exception error)
        {
            // Only HostBrokenException counts as recoverable, and OnCreateHostAsync is where that
            // exception is thrown when a host fails to start.
            return error is HostBrokenException;
        }

        private void SetState(HostState state)
        {
            HostState = state;
            // Each state change empties the endpoint list, and the next UpdateEndPointsAsync fills
            // it again from the current host.
            HostEndPoints = new List<EndPoint>();
        }

        private async Task UpdateClientsAsync(HostContainer container)
        {
            if (container == null)
            {
                throw new ArgumentNullException(nameof(container));
            }

            var clients = new HostClientCollection(Enumerable.Empty<HostClient>());

            // HasValue keeps polling from creating a host; a stopped controller simply reports no
            // clients.
            if (container.Host.HasValue)
            {
                var addresses = await container.Host.ExecuteAsync(h => h.GetActiveConnectionsAsync());

                clients.Set(addresses.Select(address => new HostClient(address)));
            }

            if (clients.Any())
            {
                // If the notifier already holds the same clients, the method returns early and
                // skips both the DNS lookups and the update.
                var notifierClients = await container.Notifier.ExecuteAsync(n => n.Clients);

                if (clients.ItemsEqual(notifierClients))
                {
                    return;
                }

                // Each address gets a reverse DNS lookup; a failed lookup leaves HostName
                // unchanged and the client is still reported.
                foreach (var client in clients)
                {
                    try
                    {
                        var entry = await Dns.GetHostEntryAsync(client.Address);
                        client.HostName = entry.HostName;
                    }
                    catch
                    {
                        // do nothing
                    }
                }

                // The property is set before the notifier is updated, and its setter raises the
                // event only when the list has changed.
                HostClients = clients;

                await container.Notifier.ExecuteAsync(n => n.UpdateClients(clients));
            }
            else
            {
                HostClients = new List<HostClient>();

                // With no clients, the notifier process is torn down, so it only exists while at
                // least one client is connected.
                await container.Notifier.ResetValueAsync();
            }
        }

        private async Task UpdateEndPointsAsync(HostContainer container)
        {
            if (container == null)
            {
                throw new ArgumentNullException(nameof(container));
            }

            var endPoints = new List<EndPoint>();

            if (container.Host.HasValue)
            {
                // As with clients, endpoints are read only from an existing host and are empty
                // otherwise.
                endPoints = (await container.Host.ExecuteAsync(h => h.GetLocalEndPointsAsync())).ToList();
            }

            HostEndPoints = endPoints;
        }

        #endregion

        #region Types [Private]

        private abstract class Command
        {
            protected Command()
            {
                // RunContinuationsAsynchronously keeps a caller's continuation from running on the
                // loop thread inside SetResult or TrySetCanceled.
                TaskSource = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            }

            public TaskCompletionSource<bool> TaskSource { get; }

            public void SetException(Exception exception)
            {
                // The Try variants mean that only the first result, exception or cancellation
                // takes effect; later ones are ignored.
                TaskSource.TrySetException(exception);
            }

            public void SetResult(bool result)
            {
                TaskSource.TrySetResult(result);
            }
        }

        /// <summary>
        /// Adds no members of its own; its type is what IsRecoverable checks.
        /// </summary>
        private class HostBrokenException : AggregateException
        {
            public HostBrokenException(params Exception[] innerExceptions)
                : base(innerExceptions)
            {
                // do nothing 
            }
        }

        private class HostContainer
        {
            public HostContainer(AsyncLazyEx<Host> host, AsyncLazyEx<HostNotifierProcess> notifier)
            {
                if (host == null)
                {
                    throw new ArgumentNullException(nameof(host));
                }

                if (notifier == null)
                {
                    throw new ArgumentNullException(nameof(notifier));
                }

                Host = host;
                Notifier = notifier;
            }

            public AsyncLazyEx<Host> Host { get; }

            public AsyncLazyEx<HostNotifierProcess> Notifier { get; }

            /// <summary>
            /// Used by commands, so an error while stopping reaches the command's caller; the host
            /// is reset before the notifier.
            /// </summary>
            public async Task ResetAsync()
            {
                await Host.ResetValueAsync();
                await Notifier.ResetValueAsync();
            }

            /// <summary>
            /// Used in the error and shutdown paths of the loop instead of ResetAsync.
            /// </summary>
            public async Task ResetSafeAsync()
            {
                await Host.ResetValueSafeAsync();
                await Notifier.ResetValueSafeAsync();
            }
        }

        private class RestartCommand : Command
        {
            public RestartCommand()
            {
                // do nothing
            }
        }

        private class StateCommand : Command
        {
            public StateCommand(HostState toState)
            {
                // Only Started and Stopped are accepted, so the default branch for state commands
                // in ProcessCommandAsync is reached only if these two checks diverge.
                if (toState != HostState.Started && toState != HostState.Stopped)
                { 
                    throw new ArgumentException(nameof(toState));
                }

                ToState = toState;
            }

            public HostState ToState { get; }
        }

        #endregion

        #region Constants [Private]

        /// <summary>
        /// All three values are milliseconds: the wait while the mutex is not held, the normal poll
        /// interval and the retry interval while Broken.
        /// </summary>
        private const int AwaitTimeout = 1000;
        private const int CommandTimeout = 1000;
        private const int RecoverTimeout = 10000;

        #endregion

        #region Variables [Private]

        private readonly List<HostClient> _clients;
        private readonly BlockingCollection<Command> _commands;
        private readonly AsyncLock _commandsLock;
        private readonly CancellableTask _commandsTask;
        private readonly List<EndPoint> _endPoints;
        /// <summary>
        /// Guards _clients, _endPoints and _hostState; _commandsLock separately guards starting and
        /// stopping the loop and adding commands.
        /// </summary>
        private readonly object _locker;
        private HostState _hostState;

        #endregion
    }
}
