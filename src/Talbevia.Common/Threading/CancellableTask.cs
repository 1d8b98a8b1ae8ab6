using System;
using System.Threading;
using System.Threading.Tasks;
using Nito.AsyncEx;

namespace Talbevia.Common.Threading
{
    /// <summary>
    /// Runs exactly one of four callback shapes, one run at a time. It may be run again once the
    /// previous run has finished or been stopped.
    /// </summary>
    public class CancellableTask : IDisposable
    {
        private readonly Action<CancellationToken> _action;
        private readonly Action<CancellationToken, object> _actionParam;
        private readonly Func<CancellationToken, Task> _function;
        private readonly Func<CancellationToken, object, Task> _functionParam;
        private readonly AsyncLock _locker;
        private readonly object _state;
        private CancellationTokenSource _cancellationSource;
        private Task _task;

        public CancellableTask(Action<CancellationToken> action)
            : this()
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            _action = action;
        }

        public CancellableTask(Func<CancellationToken, Task> function)
            : this()
        {
            if (function == null)
            {
                throw new ArgumentNullException(nameof(function));
            }

            _function = function;
        }

        public CancellableTask(Action<CancellationToken, object> action, object state)
            : this()
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            // The state object is required non-null for both parameterised forms.
            if (state == null)
            {
                throw new ArgumentNullException(nameof(state));
            }

            _actionParam = action;
            _state = state;
        }

        public CancellableTask(Func<CancellationToken, object, Task> function, object state)
            : this()
        {
            if (function == null)
            {
                throw new ArgumentNullException(nameof(function));
            }

            if (state == null)
            {
                throw new ArgumentNullException(nameof(state));
            }

            _functionParam = function;
            _state = state;
        }

        /// <summary>
        /// Every public constructor chains here, so exactly one callback field is ever set.
        /// </summary>
        private CancellableTask()
        {
            _locker = new AsyncLock();
        }

        /// <summary>
        /// Gets whether the task has been completed or not.
        /// </summary>
        public bool IsCompleted
        {
            get
            {
                // Takes the same lock as Run and Stop, so it blocks while Stop waits. It is false
                // before the first run and after a stop.
                using (_locker.Lock())
                {
                    return _task != null && _task.IsCompleted;
                }
            }
        }

        /// <summary>
        /// Gets whether the task is running or not.
        /// </summary>
        public bool IsRunning
        {
            get
            {
                using (_locker.Lock())
                {
                    return _task != null && !_task.IsCompleted;
                }
            }
        }

        public void Dispose()
        {
            // Waits without limit, so it blocks until a callback that ignores its token returns.
            Stop();
        }

        /// <summary>
        /// Starts the task. You cannot call this method while task is not finished.
        /// </summary>
        /// <exception cref="InvalidOperationException">The task is already running.</exception>
        public void Run()
        {
            using (_locker.Lock())
            {
                RunInternal();
            }
        }

        /// <summary>
        /// Asynchronously starts task. You cannot call this method while task is not finished.
        /// </summary>
        /// <exception cref="InvalidOperationException">The task is already running.</exception>
        public Task RunAsync()
        {
            return RunAsync(CancellationToken.None);
        }

        /// <summary>
        /// Asynchronously starts task. You cannot call this method while task is not finished.
        /// </summary>
        /// <param name="token">The cancellation token.</param>
        /// <exception cref="InvalidOperationException">The task is already running.</exception>
        public async Task RunAsync(CancellationToken token)
        {
            // The token only cancels waiting for the lock; it is not passed to the run.
            using (await _locker.LockAsync(token).ConfigureAwait(false))
            {
                RunInternal();
            }
        }

        /// <summary>
        /// Stops the task.
        /// </summary>
        /// <param name="timeout">
        /// Specified timeout.
        /// <see cref="Timeout.Infinite" /> timeout means wait forever.
        /// 0 - no timeout but also the task is cancelled forced without waiting for real termination.
        /// </param>
        public void Stop(int timeout)
        {
            Stop(timeout, CancellationToken.None);
        }

        /// <summary>
        /// Stops the task. The method waits until the task is done gracefully.
        /// </summary>
        public void Stop()
        {
            Stop(Timeout.Infinite, CancellationToken.None);
        }

        /// <summary>
        /// Stops the task.
        /// </summary>
        /// <param name="timeout">
        /// Specified timeout.
        /// <see cref="Timeout.Infinite"/> timeout means wait forever.
        /// 0 - no timeout but also the task is cancelled forced without waiting for real termination.
        /// </param>
        /// <param name="token">The cancellation token.</param>
        public void Stop(int timeout, CancellationToken token)
        {
            // The lock stays held during the wait, so no new run can start until the stop ends.
            using (_locker.Lock(token))
            {
                try
                {
                    if (_task == null)
                    {
                        return;
                    }

                    // Cancellation is cooperative: the callback must observe its token to end
                    // early.
                    _cancellationSource?.Cancel();
                    // Returns false on timeout instead of throwing, and timeout 0 returns at once.
                    // A faulted or cancelled task, or a cancelled token, throws here and is
                    // swallowed below.
                    _task.Wait(timeout, token);
                }
                catch
                {
                }
                finally
                {
                    // Cleared even when the wait timed out. A still-running task then carries on
                    // untracked with its token cancelled, and Run may start another.
                    _cancellationSource = null;
                    _task = null;
                }
            }
        }

        /// <summary>
        /// Stops the task asynchronously.
        /// </summary>
        /// <returns>The task object representing the operation.</returns>
        public Task StopAsync()
        {
            return StopAsync(CancellationToken.None);
        }

        /// <summary>
        /// Stops the task asynchronously.
        /// </summary>
        /// <param name="token">The cancellation token.</param>
        /// <returns>The task object representing the operation.</returns>
        public async Task StopAsync(CancellationToken token)
        {
            using (await _locker.LockAsync(token).ConfigureAwait(false))
            {
                try
                {
                    if (_task == null)
                    {
                        return;
                    }

                    _cancellationSource?.Cancel();

                    // The token cancels only this wait, not the task. The async form has no
                    // timeout.
                    await _task.WaitAsync(token).ConfigureAwait(false);
                }
                catch
                {
                }
                finally
                {
                    _cancellationSource = null;
                    _task = null;
                }
            }
        }

        private void CallbackAction(CancellationToken token)
        {
            _action(token);
        }

        private void CallbackParamAction(CancellationToken token)
        {
            _actionParam(token, _state);
        }

        private Task CallbackParamTask(CancellationToken token)
        {
            return _functionParam(token, _state);
        }

        private Task CallbackTask(CancellationToken token)
        {
            return _function(token);
        }

        /// <summary>
        /// The callbacks are given the token of this run: a Stop may clear the source before the
        /// task has begun.
        /// </summary>
        private Task CreateTask(CancellationToken token)
        {
            if (_function != null)
            {
                // If the token is cancelled before the task starts, the task ends Canceled without
                // calling the callback.
                return Task.Run(() => CallbackTask(token), token);
            }

            if (_functionParam != null)
            {
                return Task.Run(() => CallbackParamTask(token), token);
            }

            if (_action != null)
            {
                return Task.Run(() => CallbackAction(token), token);
            }

            if (_actionParam != null)
            {
                return Task.Run(() => CallbackParamAction(token), token);
            }

            // Cannot be reached through the public constructors, since each sets one callback.
            throw new InvalidOperationException();
        }

        private void RunInternal()
        {
            // A completed run, faulted or cancelled included, does not block a new one, and its
            // exception is not looked at.
            if (_task != null && !_task.IsCompleted)
            {
                throw new InvalidOperationException("The task is already running");
            }

            _cancellationSource = new CancellationTokenSource();
            _task = CreateTask(_cancellationSource.Token);
        }
    }
}
