/*
 * Error event data that pairs an exception with a flag saying whether the host can recover.
 */
using System;
using System.IO;

namespace Talbevia.Infrastructure
{
    public class HostErrorEventArgs : ErrorEventArgs
    {
        public HostErrorEventArgs(Exception error, bool recoverable)
            : base(
                error ?? new Exception())
        {
            // A null error becomes a new Exception, so Error is never null.
            Error = error ?? new Exception();
            Recoverable = recoverable;
        }

        public Exception Error { get; }

        public bool Recoverable { get; }
    }
}
