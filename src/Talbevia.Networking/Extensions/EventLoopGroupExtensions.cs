/*
 * Shuts down a DotNetty event loop group gracefully, but only if it has not already begun shutting
 * down.
 */
using System;
using System.Threading.Tasks;
using DotNetty.Transport.Channels;

namespace Talbevia.Networking.Extensions
{
	public static class EventLoopGroupExtensions
	{
		#region Methods

		public static Task ShutdownSafeAsync(this IEventLoopGroup eventGroup)
		{
			// Defaults to a 10 ms quiet period and a 100 ms timeout.
			return eventGroup.ShutdownSafeAsync(TimeSpan.FromMilliseconds(10), TimeSpan.FromMilliseconds(100));
		}

		public static async Task ShutdownSafeAsync(this IEventLoopGroup eventGroup, TimeSpan quietPeriod, TimeSpan timeout)
		{
			if (eventGroup == null)
			{
				throw new ArgumentNullException(nameof(eventGroup));
			}

			// A group already shutting down, shut down or terminated is left alone, so repeated
			// calls are harmless.
			if (!eventGroup.IsShuttingDown && !eventGroup.IsShutdown && !eventGroup.IsTerminated)
			{
				await eventGroup.ShutdownGracefullyAsync(quietPeriod, timeout);
			}
		}

		#endregion
	}
}
