/*
 * Receives notice when a channel connects or disconnects.
 */
using System.Threading.Tasks;
using DotNetty.Transport.Channels;

namespace Talbevia.Networking
{
	public interface IConnectionCallback
	{
		Task OnChannelConnectedAsync(IChannelHandlerContext context);
		Task OnChannelDisconnectedAsync(IChannelHandlerContext context);
	}
}
