/*
 * Receives exceptions caught on a channel pipeline.
 */
using System;
using System.Threading.Tasks;
using DotNetty.Transport.Channels;

namespace Talbevia.Networking
{
	public interface IErrorCallback
	{
		Task OnExceptionCaughtAsync(IChannelHandlerContext context, Exception exception);
	}
}
