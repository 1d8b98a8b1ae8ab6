using DotNetty.Buffers;
using DotNetty.Transport.Channels;

namespace Talbevia.Networking
{
	/// <summary>
	/// Represents an encoding used to encode and decode user messages.
	/// </summary>
	public interface IEncoding
	{
		/// <summary>
		/// Clear resets any state the encoding keeps between messages.
		/// </summary>
		void Clear();
		object Decode(IChannelHandlerContext context, IByteBuffer input);
		void Encode(IChannelHandlerContext context, object message, IByteBuffer output);
	}
}
