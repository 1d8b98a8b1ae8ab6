/*
 * Wraps async reader and writer lock acquisition from Nito.AsyncEx with trace logging. Each method
 * awaits the lock and logs ENTER with the caller member, the source line and the managed thread
 * id. It then returns a disposable that releases the lock and logs EXIT. The caller must dispose
 * the result, usually with using, or the lock stays held.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Nito.AsyncEx;
using Calnolin;
using Talbevia.Common.Logging;
using Calnolin.Logging;

namespace Talbevia.Common.Extensions
{
    public static class LockExtensions
    {
        /// <summary>
        /// These prefixes are public and mutable, so changing them affects every later ENTER or
        /// EXIT line from both methods.
        /// </summary>
        public static string EnterPrefix = "++++++++++++++";
        public static string ExitPrefix = "--------------";

        private static ILogger Logger { get; } = TalbeviaLogManager.WrapLogger("Locker");

        public static async Task<IDisposable> ReaderLockAsyncLog(this AsyncReaderWriterLock locker, [CallerMemberName] string caller = null, [CallerLineNumber] int line = 0)
        {
            if (locker == null)
            {
                throw new ArgumentNullException(nameof(locker));
            }

            // ENTER is logged only once the lock is granted, so the time spent waiting for it
            // leaves no log entry.
            var releaser = await locker.ReaderLockAsync();

            Logger.Trace($"{EnterPrefix} ReaderLockAsync ENTER ({caller}: {line} | {Thread.CurrentThread.ManagedThreadId})");

            // The lock is released before EXIT is logged. The thread id in EXIT is that of the
            // disposing thread, which can differ from the ENTER thread after an await.
            return new DisposableAggregator(() =>
            {
                releaser.Dispose();
                Logger.Trace($"{ExitPrefix} ReaderLockAsync EXIT ({caller}: {line}) | {Thread.CurrentThread.ManagedThreadId})");
            });
        }

        public static async Task<IDisposable> WriterLockAsyncLog(this AsyncReaderWriterLock locker, [CallerMemberName] string caller = null, [CallerLineNumber] int line = 0)
        {
            if (locker == null)
            {
                throw new ArgumentNullException(nameof(locker));
            }

            var releaser = await locker.WriterLockAsync();

            Logger.Trace($"{EnterPrefix} WriterLockAsync ENTER ({caller}: {line}) | {Thread.CurrentThread.ManagedThreadId})");

            return new DisposableAggregator(() =>
            {
                releaser.Dispose();
                Logger.Trace($"{ExitPrefix} WriterLockAsync EXIT ({caller}: {line}) | {Thread.CurrentThread.ManagedThreadId})");
            });
        }
    }
}
