// Stand-in for the application framework (Calnolin): an object shared by reference count, released
// by its disposer when the last holder frees it.
using System;
using System.Threading;

namespace Calnolin
{
    public class DisposableReferenceObject<T> : IDisposable
    {
        private readonly Action<T> _dispose;
        private int _references;

        public DisposableReferenceObject(T obj, Action<T> dispose)
        {
            Object = obj;
            _dispose = dispose ?? throw new ArgumentNullException(nameof(dispose));
            _references = 1;
        }

        public T Object { get; }

        public DisposableReferenceObject<T> AddRef()
        {
            Interlocked.Increment(ref _references);
            return this;
        }

        public void Dispose()
        {
            if (Interlocked.Decrement(ref _references) == 0)
            {
                _dispose(Object);
            }
        }
    }
}
