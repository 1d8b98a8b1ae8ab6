// Stand-in for the application framework (Calnolin): runs an action once when disposed.
using System;
using System.Threading;

namespace Calnolin
{
    public class DisposableAggregator : IDisposable
    {
        private Action _dispose;

        public DisposableAggregator(Action dispose)
        {
            _dispose = dispose ?? throw new ArgumentNullException(nameof(dispose));
        }

        public void Dispose()
        {
            Interlocked.Exchange(ref _dispose, null)?.Invoke();
        }
    }
}
