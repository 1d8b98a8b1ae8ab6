using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Talbevia.Contracts.Attributes;
using DotNetty.Transport.Channels;

namespace Talbevia.Networking
{
    /// <summary>
    /// Sends [Requestable] payloads over a channel and pairs each with the Response that comes
    /// back (RequestCallbackHandler answers them on the other side).
    /// </summary>
    public class RequestContext
    {
        private readonly IChannel _channel;
        /// <summary>
        /// Requests waiting for their Response, by request id. Each entry is removed when its
        /// RequestAsync call ends, however it ends.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, TaskCompletionSource<object>> _requests;
        /// <summary>
        /// Volatile, because Complete runs on the channel's side while RequestAsync may be called
        /// from any thread.
        /// </summary>
        private volatile bool _completed;

        public RequestContext(IChannel channel)
        {
            _channel = channel ?? throw new ArgumentNullException(nameof(channel));
            _requests = new ConcurrentDictionary<Guid, TaskCompletionSource<object>>();

            // Last in the pipeline, so it sees the responses that no other handler took.
            channel.Pipeline.AddLast(new ResponseHandler(this));
        }

        /// <summary>
        /// Throws unless the request type is [Requestable] with a response of the given type.
        /// </summary>
        public static void ValidateRequestTypes(Type requestType, Type responseType)
        {
            if (requestType == null) throw new ArgumentNullException(nameof(requestType));
            if (responseType == null) throw new ArgumentNullException(nameof(responseType));

            var attribute = requestType.GetCustomAttribute<RequestableAttribute>(false);

            if (attribute == null)
            {
                throw new ArgumentException($"{requestType.Name} is not requestable", nameof(requestType));
            }

            // The declared response type must be assignable to TResponse. If the attribute names
            // Foo, asking for object passes but asking for a type derived from Foo does not.
            if (!responseType.IsAssignableFrom(attribute.ResponseType))
            {
                throw new ArgumentException($"{requestType.Name} is not answered with {responseType.Name}", nameof(responseType));
            }
        }

        public async Task<TResponse> RequestAsync<TRequest, TResponse>(TRequest request, CancellationToken token = default)
        {
            ValidateRequestTypes(typeof(TRequest), typeof(TResponse));

            if (_completed)
            {
                throw new InvalidOperationException("Request context is completed");
            }

            var message = new Request(request);
            // Continuations run asynchronously, so the awaiting caller does not resume inline
            // inside OnResponse on the channel's thread.
            var source = new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously);
            // Registered before the write, so a response that arrives before WriteAndFlushAsync
            // returns still finds its source.
            _requests[message.Id] = source;

            try
            {
                using (token.Register(() => source.TrySetCanceled()))
                {
                    await _channel.WriteAndFlushAsync(message);

                    // A Response with an Error rethrows it here; cancellation surfaces as a
                    // cancelled task.
                    return (TResponse)await source.Task;
                }
            }
            finally
            {
                // Removed in every case, including a cancelled wait or a failed write. A response
                // arriving later finds no entry and is dropped.
                _requests.TryRemove(message.Id, out _);
            }
        }

        /// <summary>
        /// Takes no more requests; those still waiting are cancelled when cancelPending is set,
        /// else they keep waiting for their responses.
        /// </summary>
        public void Complete(bool cancelPending)
        {
            _completed = true;

            if (cancelPending)
            {
                foreach (var request in _requests.Values)
                {
                    request.TrySetCanceled();
                }
            }
        }

        private void OnResponse(Response response)
        {
            // The request has already ended or was never sent from here, so the response is
            // ignored.
            if (!_requests.TryGetValue(response.RequestId, out var source))
            {
                return;
            }

            // TrySet, because cancellation may already have finished the source.
            if (response.Error != null)
            {
                source.TrySetException(response.Error);
            }
            else
            {
                source.TrySetResult(response.Payload);
            }
        }

        private class ResponseHandler : ChannelHandlerAdapter
        {
            private readonly RequestContext _owner;

            public ResponseHandler(RequestContext owner)
            {
                _owner = owner;
            }

            public override void ChannelRead(IChannelHandlerContext context, object message)
            {
                // Responses are consumed here; every other message goes on down the pipeline.
                if (message is Response response)
                {
                    _owner.OnResponse(response);
                    return;
                }

                context.FireChannelRead(message);
            }

            public override void ChannelInactive(IChannelHandlerContext context)
            {
                // No response can arrive once the channel is inactive, so the waiting requests are
                // cancelled.
                _owner.Complete(true);
                base.ChannelInactive(context);
            }
        }
    }
}
