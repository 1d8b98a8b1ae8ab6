using System;
using System.Threading;
using System.Threading.Tasks;

namespace Talbevia.Common.Threading
{
    /// <summary>
    /// The action runs while the semaphore is held, so each access to the value is exclusive,
    /// unlike a lazy holder that hands the value out.
    /// </summary>
    public class ResourceAccessor<T>
    {
        /// <summary>
        /// The disposer function, if any.
        /// </summary>
        private readonly Func<T, Task> _disposer;

        /// <summary>
        /// The factory function.
        /// </summary>
        private readonly Func<Task<T>> _factory;

        /// <summary>
        /// Object locker.
        /// </summary>
        private readonly SemaphoreSlim _semaphore;

        /// <summary>
        /// The value, once it has been created.
        /// </summary>
        private T _value;


        /// <summary>
        /// Creates an asynchronous-or-synchronous lazy-or-eager initialization/disposal object.
        /// </summary>
        /// <param name="factory">The factory function.</param>
        /// <param name="disposer">The disposer function.</param>
        public ResourceAccessor(Func<Task<T>> factory, Func<T, Task> disposer)
        {
            if (factory == null)
            {
                throw new ArgumentNullException(nameof(factory));
            }

            _factory            = factory;
            _disposer           = disposer;
            // Allows one holder at a time and is not reentrant. Calling Access from inside an
            // action waits on itself until its timeout throws.
            _semaphore          = new SemaphoreSlim(1, 1);
        }

        /// <summary>
        /// Asynchronously executes given action against created (or previously created) value
        /// </summary>
        /// <returns></returns>
        public Task Access(Action<T> action, int timeout = 5000)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            // Wraps the synchronous action so that both overloads share one path.
            var function = new Func<T, Task>(t =>
            {
                action(t);
                return Task.CompletedTask;
            });

            return GetOrAccess(function, timeout);
        }

        /// <summary>
        /// Asynchronously obtains value. <see cref="Access(System.Action{T},int)"/> and <see cref="Access(System.Func{T,System.Threading.Tasks.Task},int)"/> also should be used
        /// for operations.
        /// </summary>
        /// <param name="timeout"></param>
        /// <returns></returns>
        public Task<T> GetValue(int timeout = 5000)
        {
            // The value is returned after the semaphore is released, so the caller uses it outside
            // the exclusion.
            return GetOrAccess(null, timeout);
        }

        /// <summary>
        /// Asynchronously executes given function against created (or previously created) value
        /// </summary>
        /// <returns></returns>
        public Task Access(Func<T, Task> action, int timeout = 5000)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            return GetOrAccess(action, timeout);
        }

        /// <summary>
        /// Asynchronously executes given action against the value, only if it has been created
        /// </summary>
        /// <returns></returns>
        public Task AccessIfCreated(Action<T> action, int timeout = 5000)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            var function = new Func<T, Task>(t =>
            {
                action(t);
                return Task.CompletedTask;
            });

            return AccessIfCreated(function, timeout);
        }

        /// <summary>
        /// Asynchronously executes given function against the value, only if it has been created
        /// </summary>
        /// <returns></returns>
        public async Task AccessIfCreated(Func<T, Task> action, int timeout = 5000)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            // Timeout is in milliseconds; -1 waits forever, 0 tries once. It limits only the wait
            // for the semaphore, not the action.
            var result = await _semaphore.WaitAsync(timeout);

            if (!result)
            {
                throw new TimeoutException();
            }

            try
            {
                // Never calls the factory; with no value held the action is skipped.
                if (_value != null)
                {
                    await action(_value);
                }
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Asynchronously resets the resource.
        /// </summary>
        public async Task Reset(int timeout = 5000)
        {
            var result = await _semaphore.WaitAsync(timeout);

            if (!result)
            {
                throw new TimeoutException();
            }

            try
            {
                // If the disposer throws, the reset below is skipped, the value is kept and the
                // semaphore is still released.
                if (_value != null && _disposer != null)
                {
                    await _disposer(_value);
                }

                //All done, reset value
                _value = default;
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Asynchronously executes given function against created (or previously created) value.
        /// </summary>
        /// <returns></returns>
        private async Task<T> GetOrAccess(Func<T, Task> accessor, int timeout = 5000)
        {
            var result = await _semaphore.WaitAsync(timeout);

            if (!result)
            {
                throw new TimeoutException();
            }

            try
            {
                // If the factory throws, nothing is stored and the next call retries.
                _value ??= await _factory();

                if (accessor != null)
                    await accessor(_value);

                // Returned even when an accessor ran; Access discards it.
                return _value;
            }
            finally
            {
                _semaphore.Release();
            }
        }
    }
}
