using System;

namespace Talbevia.Networking
{
    /// <summary>
    /// Answers a Request with its response payload, or with the error its handler raised.
    /// </summary>
    [Serializable]
    public class Response
    {
        public Response(Request request, object payload, Exception error)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            RequestId = request.Id;
            Payload = payload;
            Error = error;
        }

        public Response(Request request, Exception exception) : this(request, null, exception)
        {
        }

        public Guid RequestId { get; }

        public object Payload { get; }

        public Exception Error { get; }
    }
}
