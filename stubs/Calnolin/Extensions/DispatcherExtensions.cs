// Stand-in for the application framework (Calnolin): calls on a dispatcher's thread.
using System;
using System.Windows.Threading;

namespace Calnolin.Extensions
{
    public static class DispatcherExtensions
    {
        /// <summary>
        /// Runs the action on the dispatcher's thread, waiting for it; at once when called there or when there is
        /// no dispatcher (an object made off the UI thread).
        /// </summary>
        public static void SafeCall(this Dispatcher dispatcher, Action action)
        {
            if (action == null) throw new ArgumentNullException(nameof(action));

            if (dispatcher == null || dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                dispatcher.Invoke(action);
            }
        }
    }
}
