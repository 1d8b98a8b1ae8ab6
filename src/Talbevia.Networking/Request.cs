using System;

namespace Talbevia.Networking
{
    /// <summary>
    /// Carries a [Requestable] payload; its Id pairs it with the Response that answers it.
    /// </summary>
    [Serializable]
    public class Request
    {
        public Request(object payload)
        {
            Id = Guid.NewGuid();
            Payload = payload ?? throw new ArgumentNullException(nameof(payload));
        }

        public Guid Id { get; }

        public object Payload { get; }
    }
}
