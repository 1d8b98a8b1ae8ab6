using System;
using System.Threading;
using System.Threading.Tasks;
using Talbevia.Common.Threading;
using Xunit;

namespace Talbevia.Tests
{
    public class ThreadingTests
    {
        [Fact]
        public void CancellableTaskStopsAndRestartsAfterItEnds()
        {
            // The delegate releases this before blocking, so a successful Wait shows the body has
            // started.
            var started = new SemaphoreSlim(0);
            var cancelled = false;
            var loop = new CancellableTask(token =>
            {
                started.Release();
                // WaitOne returns true only if the token is signalled within 5 s, so cancelled is
                // true only when Stop cancelled the body rather than the wait timing out.
                cancelled = token.WaitHandle.WaitOne(5000);
            });
            loop.Run();
            Assert.True(started.Wait(5000) && loop.IsRunning);
            // A second Run while the body is still going throws InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => loop.Run());
            loop.Stop();
            Assert.True(cancelled);
            Assert.False(loop.IsRunning);

            // A loop that ends by itself is no longer running, so callers that check IsRunning start it again.
            var once = new CancellableTask(_ => started.Release());
            once.Run();
            // The release happens inside the delegate before it returns, so the test also waits
            // for IsCompleted before checking IsRunning.
            Assert.True(started.Wait(5000) && SpinWait.SpinUntil(() => once.IsCompleted, 5000));
            Assert.False(once.IsRunning);
            once.Run();
            Assert.True(started.Wait(5000));
        }

        /// <summary>
        /// Each call adds to the shared state and returns the running total.
        /// </summary>
        private Task<int> Add(int[] state, int value)
        {
            state[0] += value;
            return Task.FromResult(state[0]);
        }

        [Fact]
        public async Task CommandQueueRunsCommandsInOrderOnItsState()
        {
            using var queue = new CommandQueue<int[]>(new int[1]);
            var first = queue.Enqueue<int, int>(Add, 2);
            var second = queue.Enqueue<int, int>(Add, 3);
            // Commands run in order: 0 + 2 = 2, then 2 + 3 = 5.
            Assert.Equal(new[] { 2, 5 }, await Task.WhenAll(first, second));
            await Assert.ThrowsAsync<NotSupportedException>(() => queue.Enqueue(s => Task.FromResult(s[0])));
        }

        [Fact]
        public async Task AsyncLazyExCreatesOnceResetsAndDisposes()
        {
            var created = 0;
            var disposed = 0;
            var lazy = new AsyncLazyEx<object>(() => { created++; return Task.FromResult(new object()); },
                                               v => { disposed++; return Task.CompletedTask; });
            var value = await lazy.Value;
            Assert.Same(value, await lazy.CreateOrGetValueAsync());
            await lazy.ResetValueAsync();
            Assert.False(lazy.HasValue);
            Assert.NotSame(value, await lazy.Value);
            // Two creations, because the reset dropped the first value and the next Value made a
            // new one; the disposer ran once for the dropped value.
            Assert.Equal(2, created);
            Assert.Equal(1, disposed);

            // Callers that come while the value is being created get that one value.
            var pending = new TaskCompletionSource<object>();
            // A null disposer is accepted.
            var slow = new AsyncLazyEx<object>(() => { created++; return pending.Task; }, null);
            // Both calls are taken before the creation task completes, so both see the same
            // creation in progress; created goes from 2 to 3.
            var firstCall = slow.Value;
            var secondCall = slow.Value;
            pending.SetResult(new object());
            Assert.Same(await firstCall, await secondCall);
            Assert.Equal(3, created);

            // A disposer that fails still leaves the resource reset by the safe call.
            var failing = new AsyncLazyEx<object>(() => Task.FromResult(new object()), v => throw new InvalidOperationException());
            await failing.Value;
            await failing.ResetValueSafeAsync();
            Assert.False(failing.HasValue);
        }

        [Fact]
        public async Task ResourceAccessorCreatesOnceResetsAndDisposes()
        {
            var created = 0;
            var disposed = new object[1];
            var accessor = new ResourceAccessor<object>(() => { created++; return Task.FromResult(new object()); },
                                                        v => { disposed[0] = v; return Task.CompletedTask; });
            var seen = 0;
            // Nothing has been created yet, so this delegate does not run and seen stays 0.
            await accessor.AccessIfCreated(_ => seen++);
            var value = await accessor.GetValue();
            await accessor.Access(v => Assert.Same(value, v));
            await accessor.AccessIfCreated(_ => seen++);
            await accessor.Reset();
            // The disposer receives the same instance that GetValue returned.
            Assert.Same(value, disposed[0]);
            Assert.NotSame(value, await accessor.GetValue());
            Assert.Equal(1, seen);
            Assert.Equal(2, created);
        }
    }
}
