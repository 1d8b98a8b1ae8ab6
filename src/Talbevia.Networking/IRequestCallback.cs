/*
 * Answers a received request of one type with an asynchronous response.
 */
using System.Threading.Tasks;
using DotNetty.Transport.Channels;

namespace Talbevia.Networking
{
	public interface IRequestCallback<in TRequest, TResponse>
	{
		Task<TResponse> OnRequestReceiveAsync(IChannelHandlerContext context, TRequest request);
	}
}
