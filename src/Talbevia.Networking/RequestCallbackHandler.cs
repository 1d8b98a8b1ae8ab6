/*
 * Answers requests whose payload is a TRequest. The callback's result, or the exception it threw,
 * goes back as a Response tied to that request, and any other message passes on to the next
 * handler. RequestContext checks the request and response types when the handler is built.
 */
using System;
using DotNetty.Transport.Channels;

namespace Talbevia.Networking
{
    public class RequestCallbackHandler<TRequest, TResponse> : ChannelHandlerAdapter
    {
        private readonly IRequestCallback<TRequest, TResponse> _callback;

        public RequestCallbackHandler(IRequestCallback<TRequest, TResponse> callback)
        {
            if (callback == null) throw new ArgumentNullException(nameof(callback));

            RequestContext.ValidateRequestTypes(typeof(TRequest), typeof(TResponse));
            _callback = callback;
        }

        public override async void ChannelRead(IChannelHandlerContext context, object message)
        {
            try
            {
                Request request = message as Request;
                if (request?.Payload is TRequest payload)
                {
                    try
                    {
                        TResponse response = await _callback.OnRequestReceiveAsync(context, payload)
                                                            .ConfigureAwait(false);
                        await context.WriteAndFlushAsync(new Response(request, response, null));
                    }
                    catch (Exception exception)
                    {
                        // A failing callback, or a failed write of its result, is reported to the
                        // peer as an error response; only a failure of this second write reaches
                        // the outer catch.
                        await context.WriteAndFlushAsync(new Response(request, exception));
                    }
                }
                else
                {
                    context.FireChannelRead(message);
                }
            }
            catch (Exception exception)
            {
                context.FireExceptionCaught(exception);
            }
        }
    }
}
