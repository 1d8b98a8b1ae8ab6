using System;
using System.Collections.Generic;

namespace Talbevia.Contracts
{
    /// <summary>
    /// Describes what a client asks for: one or more media streams plus capability flags.
    /// </summary>
    [Serializable]
    public class ClientDescriptor : ICloneable
    {
        /// <summary>
        /// Throws on a null list; an empty list is accepted here, but GetSingleStream then throws.
        /// </summary>
        public ClientDescriptor(List<MediaStream> streams, ClientCapabilities caps = ClientCapabilities.None)
        {
            if (streams == null)
            {
                throw new ArgumentNullException(nameof(streams));
            }

            Streams = streams;
            Capabilities = caps;
        }

        public ClientDescriptor() : this(new List<MediaStream>(), ClientCapabilities.None)
        {
        }

        public ClientDescriptor(MediaStream stream, ClientCapabilities caps = ClientCapabilities.None) : this(
            new List<MediaStream> {stream}, caps)
        {
        }

        public ClientCapabilities Capabilities { get; }

        public List<MediaStream> Streams { get; }

        /// <summary>
        /// The copy shares the same Streams list instance, so adding to one adds to both.
        /// </summary>
        public object Clone()
        {
            return new ClientDescriptor(Streams, Capabilities);
        }

        /// <summary>
        /// Throws when there is not exactly one stream.
        /// </summary>
        public MediaStream GetSingleStream()
        {
            if (Streams.Count == 0)
            {
                throw new InvalidOperationException("No media streams");
            }

            if (Streams.Count > 1)
            {
                throw new InvalidOperationException("Ambiguous media streams");
            }

            return Streams[0];
        }
    }
}
