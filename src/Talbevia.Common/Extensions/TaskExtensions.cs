using System;
using System.Threading;
using System.Threading.Tasks;

namespace Talbevia.Common.Extensions
{
    public static class TaskExtensions
    {
        /// <summary>
        /// Converts milliseconds to a TimeSpan, so 1500 becomes a 1.5-second timeout.
        /// </summary>
        public static Task WaitAsync(this Task task, int timeoutMs)
        {
            return task.WaitAsync(TimeSpan.FromMilliseconds(timeoutMs));
        }

        /// <summary>
        /// Races the task against Task.Delay. The null check runs inside the async method, so a
        /// null task gives a faulted Task instead of throwing at the call.
        /// </summary>
        public static async Task WaitAsync(this Task task, TimeSpan timeout)
        {
            if (task == null)
            {
                throw new ArgumentNullException(nameof(task));
            }

            using (var timeoutSource = new CancellationTokenSource())
            {
                var completedTask = await Task.WhenAny(task, Task.Delay(timeout, timeoutSource.Token));
                if (completedTask == task)
                {
                    // Cancelling the delay frees its timer at once instead of leaving it pending
                    // until the full timeout.
                    timeoutSource.Cancel();
                    // Awaiting the finished task passes on its exception or cancellation, which
                    // WhenAny alone would not.
                    await task;
                    return;
                }
                // On timeout the original task is neither cancelled nor awaited; it keeps running.
                throw new TimeoutException();
            }
        }

        /// <summary>
        /// Generic form of the millisecond overload; it returns the task's result when it finishes
        /// in time.
        /// </summary>
        public static Task<T> WaitAsync<T>(this Task<T> task, int timeoutMs)
        {
            return task.WaitAsync(TimeSpan.FromMilliseconds(timeoutMs));
        }

        public static async Task<T> WaitAsync<T>(this Task<T> task, TimeSpan timeout)
        {
            if (task == null)
            {
                throw new ArgumentNullException(nameof(task));
            }

            using (var timeoutSource = new CancellationTokenSource())
            {
                var completedTask = await Task.WhenAny(task, Task.Delay(timeout, timeoutSource.Token));
                if (completedTask == task)
                {
                    timeoutSource.Cancel();
                    return await task;
                }
                throw new TimeoutException();
            }
        }
    }
}
