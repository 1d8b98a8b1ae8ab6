/*
 * Hosts a helper process and feeds it data over a loopback TCP connection. Starting listens on a
 * loopback port the system picks. It then runs a background loop that launches the helper with
 * that port on its command line. The loop restarts the helper when it exits, or when it still has
 * no connection more than ten seconds after its start, and drains queued items into the helper's
 * channel. Connection callbacks set and clear ProcessChannel under the channel lock, which the
 * loop also holds while it checks the helper and sends. When stopped, the loop asks the helper to
 * exit and kills it after five seconds.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Talbevia.Common;
using Talbevia.Common.Extensions;
using Talbevia.Common.Logging;
using Talbevia.Common.Threading;
using Talbevia.Communication.Contracts;
using Talbevia.Networking;
using Talbevia.Networking.Extensions;
using Calnolin.Extensions;
using DotNetty.Transport.Channels;
using Nito.AsyncEx;

namespace Talbevia.Communication
{
    public class RemoteProcess : CommunicationNodeBase, IConnectionCallback
    {
        /// <summary>
        /// Guards ProcessChannel, so the loop never writes to a channel that a disconnect is
        /// clearing at the same time.
        /// </summary>
        private readonly AsyncLock _channelLock;
        /// <summary>
        /// Serializes starting and stopping the background loop.
        /// </summary>
        private readonly AsyncLock _controlLock;
        /// <summary>
        /// Items waiting for the helper, filled by EnqueueData from any thread and drained by the
        /// loop in arrival order.
        /// </summary>
        private readonly BlockingCollection<object> _dataQueue;
        private readonly string _filename;
        private readonly CancellableTask _task;

        public RemoteProcess(string filename, RemoteProcessSettings settings)
        {
            if (string.IsNullOrEmpty(filename))
            {
                throw new ArgumentException("Value cannot be null or empty.", nameof(filename));
            }

            if (settings == null)
            {
                throw new ArgumentNullException(nameof(settings));
            }

            Settings = settings.Clone<RemoteProcessSettings>();
            _filename = CleanFilename(filename);
            _controlLock = new AsyncLock();
            _channelLock = new AsyncLock();
            _dataQueue = new BlockingCollection<object>(new ConcurrentQueue<object>());
            _task = new CancellableTask(OnThreadProc);
        }

        public Process Process { get; private set; }

        public IChannel ProcessChannel { get; private set; }

        public RemoteProcessSettings Settings { get; }

        protected override INetworkNode CreateNetworkNode()
        {
            var handlers = new List<Func<IChannelHandler>>
            {
                () => new ConnectionCallbackHandler(this)
            };

            handlers.AddRange(GetHandlers());

            return new TcpListener
            (
                new TcpSettings
                {
                    LocalEndPoint = new IPEndPoint(IPAddress.Loopback, 0)
                },
                handlers,
                TalbeviaLogManager.WrapLogger(Logger, nameof(NetworkNode))
            );
        }

        protected override async Task OnStartedAsync()
        {
            using (await _controlLock.LockAsync())
            {
                // A second start while the loop is running is refused.
                if (_task.IsRunning)
                {
                    throw new InvalidOperationException("The process is already started");
                }

                await _task.RunAsync();
            }
        }

        protected override async Task OnStoppingAsync()
        {
            using (await _controlLock.LockAsync())
            {
                // Failures here are swallowed so that StopAsync still goes on to stop the network
                // node.
                try
                {
                    await _task.StopAsync();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// From now on the loop sends queued items through this channel.
        /// </summary>
        public async Task OnChannelConnectedAsync(IChannelHandlerContext context)
        {
            Logger.Trace("Connection with remote process has been established");

            using (await _channelLock.LockAsync())
            {
                ProcessChannel = context.Channel;
            }
        }

        /// <summary>
        /// With no channel, the loop holds queued items and restarts the helper once more than ten
        /// seconds have passed since its start.
        /// </summary>
        public async Task OnChannelDisconnectedAsync(IChannelHandlerContext context)
        {
            Logger.Trace("Connection with remote process has been lost");

            using (await _channelLock.LockAsync())
            {
                ProcessChannel = null;
            }
        }

        /// <summary>
        /// Items are held until a channel exists and sent while the helper is up.
        /// </summary>
        public void EnqueueData(object data)
        {
            _dataQueue.Add(data);
        }

        /// <summary>
        /// Adds synchronously and returns a completed task; the item has not been sent yet.
        /// </summary>
        public Task EnqueueDataAsync(object data)
        {
            EnqueueData(data);

            return Task.CompletedTask;
        }

        /// <summary>
        /// A rooted path is kept and a relative one is resolved against the application's base
        /// directory, e.g. "helper.exe" under base C:\App\ becomes C:\App\helper.exe.
        /// </summary>
        private static string CleanFilename(string filename)
        {
            var baseDirectory = AppDomain.CurrentDomain.BaseDirectory;

            return Path.IsPathRooted(filename) ? filename : Path.Combine(baseDirectory, filename);
        }

        /// <summary>
        /// Timeout is in milliseconds: restarts wait 10 ms and the final shutdown 5000 ms before
        /// killing. Process is cleared and OnProcessClosed runs in every case, even when HasExited
        /// or Kill throws, so the next pass creates a new helper.
        /// </summary>
        private void CloseProcess(int timeout = 10)
        {
            if (Process == null)
            {
                return;
            }

            try
            {
                if (Process.HasExited)
                {
                    return;
                }

                var processId = Process.Id;

                Logger.Trace($"Waiting for process closing (pid: {processId}, timeout: {timeout} ms)");

                if (Process.WaitForExit(timeout))
                {
                    Logger.Trace($"Process has been closed (pid: {processId})");
                }
                else
                {
                    Logger.Trace($"Killing process (pid: {processId})");

                    Process.Kill();
                }
            }
            finally
            {
                Process = null;
                OnProcessClosed();
            }
        }

        private void CreateProcess(IPEndPoint hostEndPoint)
        {
            // Builds e.g. "--verbosity Trace --port 50123 -d ", the flags RemoteProcessOptions
            // parses on the helper's side.
            var argumentsBuilder = new StringBuilder();

            argumentsBuilder.Append($"--verbosity {Settings.LogLevel} ");
            argumentsBuilder.Append($"--port {hostEndPoint.Port} ");

            if (Settings.Debug)
            {
                argumentsBuilder.Append("-d ");
            }

            var sessionId = Settings.SessionId;

            Logger.Trace($"Starting process in session {sessionId} ({_filename} {argumentsBuilder})");

            var settings = new ProcessRunnerSettings
            {
                Filename = _filename,
                Arguments = argumentsBuilder.ToString(),
                SessionId = sessionId,
                UIAccess = Settings.UIAccess,
                Privileges = ProcessPrivileges.CurrentImpersonated
            };

            Process = ProcessRunner.Run(settings);

            Logger.Trace($"Process has been started (pid: {Process.Id}, session: {Process.SessionId})");

            // Runs only after Process is set.
            OnProcessCreated();
        }

        /// <summary>
        /// Each pass does one of three things: starts a helper, restarts a failed one, or, when a
        /// channel exists, sends queued items. A short delay follows each pass.
        /// </summary>
        private async Task OnThreadProc(CancellationToken token)
        {
            Logger.Trace("Remote process thread is started");

            try
            {
                // Grace period for a new helper to connect back, measured from its process start
                // time.
                var timeout = TimeSpan.FromSeconds(10);

                // The listener's own channel reveals the port the system picked.
                var channel = await NetworkNode.GetChannel();
                var hostEndPoint = channel.LocalAddress as IPEndPoint;

                if (hostEndPoint == null)
                {
                    throw new InvalidOperationException("Unable to get listener port");
                }

                while (!token.IsCancellationRequested)
                {
                    if (Process == null)
                    {
                        CreateProcess(hostEndPoint);
                    }
                    else
                    {
                        // Held so that ProcessChannel cannot change between the checks below.
                        using (await _channelLock.LockAsync(token))
                        {
                            var error = false;

                            if (Process.HasExited)
                            {
                                Logger.Warn("The process has unexpectedly exited!");
                                error = true;
                            }
                            else if (ProcessChannel == null && DateTime.Now - Process.StartTime > timeout)
                            {
                                Logger.Warn("Connection with remote process has been lost or not established!");
                                error = true;
                            }

                            if (error)
                            {
                                Logger.Info("Restarting the process...");

                                CloseProcess();

                                // Leaving the using releases the lock; the next pass finds Process
                                // null and starts a new helper, while queued items keep waiting.
                                continue;
                            }
                        }
                    }

                    // send items from the queue

                    using (await _channelLock.LockAsync(token))
                    {
                        if (ProcessChannel != null)
                        {
                            object item;

                            // Waits up to 10 ms for each item and stops once the queue stays empty
                            // that long, so the helper is rechecked regularly. A stop makes
                            // TryTake throw OperationCanceledException, which ends the loop.
                            while (_dataQueue.TryTake(out item, 10, token))
                            {
                                try
                                {
                                    await ProcessChannel.WriteAndFlushAsync(item);
                                }
                                catch (Exception exception) when (!token.IsCancellationRequested)
                                {
                                    // The helper has gone while it was written to: the loop goes on
                                    // and starts a new one, which its owner brings up to date.
                                    Logger.Warn("Unable to send data to remote process. Reason: " + exception.ExtractExceptionMessages());
                                    break;
                                }
                            }
                        }
                    }

                    // A stop during this pause also ends the loop through
                    // OperationCanceledException.
                    await Task.Delay(1, token);
                }
            }
            catch (Exception exception) when (!token.IsCancellationRequested)
            {
                // Logged only when no stop was requested; the loop then ends, and the helper is
                // shut down in finally with no restart.
                Logger.Error("Remote process thread is failed. Reason: " + exception.ExtractExceptionMessages());
            }
            catch (OperationCanceledException)
            {
                // A stop cancels the waits of the loop; nothing has failed.
            }
            finally
            {
                // Asks the helper to exit and gives it time to do so before it is killed.
                await (ProcessChannel?.WriteAndFlushSafeAsync(new ProcessExitCommand()) ?? Task.CompletedTask);

                CloseProcess(5000);
            }

            Logger.Trace("Remote process thread is stopped");
        }

        /// <summary>
        /// Subclasses add handler factories here; they are listed after the connection callback
        /// handler.
        /// </summary>
        protected virtual IEnumerable<Func<IChannelHandler>> GetHandlers()
        {
            yield break;
        }

        /// <summary>
        /// Runs after Process is cleared, on every close, restarts included.
        /// </summary>
        protected virtual void OnProcessClosed()
        {
        }

        /// <summary>
        /// Runs after each new helper is started and Process is set.
        /// </summary>
        protected virtual void OnProcessCreated()
        {
        }
    }
}
