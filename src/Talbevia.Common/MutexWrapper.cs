using System;
using Calnolin;

namespace Talbevia.Common
{
    /// <summary>
    /// A machine-wide lock by name, taken as soon as it is free: Acquired tries again each time it
    /// is read until the lock is held, and Dispose lets it go.
    /// </summary>
    public class MutexWrapper : IDisposable
    {
        private readonly string _name;
        private IDisposable _lock;

        public MutexWrapper(string name)
        {
            _name = name ?? throw new ArgumentNullException(nameof(name));
        }

        public bool Acquired => (_lock = _lock ?? Product.AcquireGlobalLock(_name, TimeSpan.Zero)) != null;

        public void Dispose()
        {
            _lock?.Dispose();
            _lock = null;
        }
    }
}
