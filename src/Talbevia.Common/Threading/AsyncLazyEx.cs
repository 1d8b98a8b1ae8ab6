using System;
using System.Threading.Tasks;
using Nito.AsyncEx;

namespace Talbevia.Common.Threading
{
    /// <summary>
    /// A class that asynchronously initializes a resource on demand and then disposes it
    /// asynchronously.
    /// </summary>
    /// <typeparam name="T">The type of the resource.</typeparam>
    public class AsyncLazyEx<T> where T : class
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
        /// Held while the value is created, so callers that come meanwhile get the same value.
        /// </summary>
        private readonly AsyncLock _locker;

        /// <summary>
        /// The value, once it has been created.
        /// </summary>
        private T _value;


        /// <summary>
        /// Creates an asynchronous-or-synchronous lazy-or-eager initialization/disposal object.
        /// </summary>
        /// <param name="factory">The factory function.</param>
        /// <param name="disposer">The disposer function.</param>
        public AsyncLazyEx(Func<Task<T>> factory, Func<T, Task> disposer)
        {
            // The disposer may be null; a reset then only drops the value.
            if (factory == null)
            {
                throw new ArgumentNullException(nameof(factory));
            }

            _disposer = disposer;
            _factory = factory;
            _locker = new AsyncLock();
        }

        /// <summary>
        /// Gets whether the resource has been created.
        /// </summary>
        public bool HasValue => !(_value is null);

        /// <summary>
        /// Gets the created (or previously created) resource.
        /// </summary>
        public Task<T> Value => CreateOrGetValueAsync();

        /// <summary>
        /// Asynchronously creates (or returns if already present) a resource
        /// </summary>
        /// <returns></returns>
        public async Task<T> CreateOrGetValueAsync()
        {
            using (await _locker.LockAsync())
            {
                // The factory runs only while no value is held. If it throws, nothing is stored,
                // the exception reaches the caller and the next caller retries.
                return _value ??= await _factory();
            }
        }

        /// <summary>
        /// Asynchronously executes given action against created (or previously created) value
        /// </summary>
        /// <returns></returns>
        public async Task ExecuteAsync(Action<T> func)
        {
            if (func == null)
            {
                throw new ArgumentNullException(nameof(func));
            }

            var value = await CreateOrGetValueAsync();
            // Runs after the lock is released, against the value as it was when obtained.
            func(value);
        }

        /// <summary>
        /// Asynchronously executes given function against created (or previously created) value
        /// </summary>
        /// <returns></returns>
        public async Task<TResult> ExecuteAsync<TResult>(Func<T, TResult> func)
        {
            if (func == null)
            {
                throw new ArgumentNullException(nameof(func));
            }

            var value = await CreateOrGetValueAsync();
            return func(value);
        }

        /// <summary>
        /// Asynchronously executes given function against created (or previously created) value
        /// </summary>
        /// <returns></returns>
        public async Task ExecuteAsync(Func<T, Task> func)
        {
            if (func == null)
            {
                throw new ArgumentNullException(nameof(func));
            }

            var value = await CreateOrGetValueAsync();
            await func(value);
        }

        /// <summary>
        /// Asynchronously executes given function against created (or previously created) value
        /// </summary>
        /// <returns></returns>
        public async Task<TResult> ExecuteAsync<TResult>(Func<T, Task<TResult>> func)
        {
            if (func == null)
            {
                throw new ArgumentNullException(nameof(func));
            }

            var value = await CreateOrGetValueAsync();
            return await func(value);
        }

        /// <summary>
        /// Asynchronously disposes the resource, if it has been created, and resets it.
        /// </summary>
        public async Task ResetValueAsync()
        {
            // With no value held the disposer is not called.
            if (_value is T value)
            {
                if (_disposer != null)
                    await _disposer(value);
            }

            //All done, reset value
            _value = null;
        }

        /// <summary>
        /// Asynchronously disposes and resets the resource, suppressing any exception that may be raised.
        /// </summary>
        public async Task ResetValueSafeAsync()
        {
            try
            {
                await ResetValueAsync();
            }
            catch
            { // The disposer failed: the value is dropped all the same, so it is not handed out again.
                _value = null;
            }
        }
    }
}
