using System.Threading.Tasks;
using DotNetty.Transport.Channels;

namespace Talbevia.Networking.Extensions
{
	public static class ChannelExtensions
	{
        // Asynchronously writes and flushes a message to the specified channel if it is open and writable.
        // channel: The channel to write to
        // message: The message to write
        // Returns: Asynchronous operation
        public static async Task WriteAndFlushSafeAsync(this IChannel channel, object message)
        {
            if (channel == null)
            {
                throw new System.ArgumentNullException(nameof(channel));
            }

            if (message == null)
            {
                throw new System.ArgumentNullException(nameof(message));
            }

            try
            {
                // Closed or non-writable channels silently drop the message instead of throwing.
                if (channel.Open && channel.IsWritable)
                {
                    await channel.WriteAndFlushAsync(message).ConfigureAwait(false);
                }
            }
            catch (ClosedChannelException)
            {
            }
        }

        // Asynchronously writes and flushes a message to the specified channel if it is open and writable.
        // context: The channel handler context to get channel to write to
        // message: The message to write
        // Returns: Asynchronous operation
        public static Task WriteAndFlushSafeAsync(this IChannelHandlerContext context, object message)
        {
            if (context == null)
            {
                throw new System.ArgumentNullException(nameof(context));
            }

            // Writes through the channel, starting at the pipeline tail, not from this context's
            // position.
            return context.Channel.WriteAndFlushSafeAsync(message);
        }
	}
}
