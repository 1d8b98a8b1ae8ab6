/*
 * Receives decoded data of type T from a channel.
 */
using System.Threading.Tasks;
using DotNetty.Transport.Channels;

namespace Talbevia.Networking
{
	public interface IDataCallback<in T>
	{
		Task OnChannelDataReceiveAsync(IChannelHandlerContext context, T data);
	}
}
