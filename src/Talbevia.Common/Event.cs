using System;

namespace Talbevia.Common
{
    /// <summary>
    /// Raises events so that a subscriber that throws keeps neither the others nor the raiser
    /// from going on.
    /// </summary>
    public static class Event
    {
        public static void InvokeSafe(EventHandler handler, object sender)
        {
            foreach (var subscriber in handler?.GetInvocationList() ?? new Delegate[0])
            {
                try
                {
                    ((EventHandler)subscriber)(sender, EventArgs.Empty);
                }
                catch (Exception)
                {
                    // do nothing
                }
            }
        }

        public static void InvokeSafe<T>(EventHandler<T> handler, object sender, T args)
        {
            foreach (var subscriber in handler?.GetInvocationList() ?? new Delegate[0])
            {
                try
                {
                    ((EventHandler<T>)subscriber)(sender, args);
                }
                catch (Exception)
                {
                    // do nothing
                }
            }
        }
    }
}
