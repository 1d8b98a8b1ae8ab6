/*
 * Turns message objects into bytes and back with BinaryFormatter, over streams, byte arrays or
 * DotNetty buffers. Every overload funnels into the two Stream versions, and each of those builds
 * a fresh formatter per call. That formatter has two helpers. A type binder refuses, while
 * reading, any type outside an allowed set. A surrogate selector, while writing, rewrites IP
 * addresses and DNS end points into small serializable holder classes that turn back into the real
 * objects when read. GetSize measures a value by serializing it in full into memory.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using DotNetty.Buffers;

namespace Talbevia.Networking
{
    public static class BinaryEncoding
    {
        public static object Decode(Stream stream)
        {
            if (stream == null) throw new ArgumentNullException(nameof(stream));

            BinaryFormatter formatter = CreateFormatter();
            return formatter.Deserialize(stream);
        }

        public static object Decode(byte[] buffer)
        {
            // The stream is read-only over the caller's array, so decoding never writes to it; a
            // null array fails in the MemoryStream constructor.
            using (MemoryStream stream = new MemoryStream(buffer, false))
            {
                return Decode(stream);
            }
        }

        public static object Decode(IByteBuffer buffer)
        {
            // BinaryDecoder calls this with the channel's cumulated input and then checks
            // ReadableBytes, so how far this read consumes the buffer decides whether a failure is
            // waited out or rethrown.
            using (OutputByteBufferStream stream = new OutputByteBufferStream(buffer))
            {
                return Decode(stream);
            }
        }

        public static void Encode(object value, Stream stream)
        {
            if (value == null) throw new ArgumentNullException(nameof(value));
            if (stream == null) throw new ArgumentNullException(nameof(stream));

            BinaryFormatter formatter = CreateFormatter();
            formatter.Serialize(stream, value);
        }

        public static void Encode(object value, IByteBuffer buffer)
        {
            using (InputByteBufferStream stream = new InputByteBufferStream(buffer))
            {
                Encode(value, stream);
            }
        }

        public static void Encode(object value, byte[] buffer)
        {
            // The MemoryStream wraps the array at a fixed size, so a value whose serialized form
            // is longer than the array makes the write throw instead of growing the array.
            using (MemoryStream stream = new MemoryStream(buffer))
            {
                Encode(value, stream);
            }
        }

        public static long GetSize<T>(T value) where T : class
        {
            // Costs a full serialization: the value is written into a growable MemoryStream and
            // the result is its final length, using the same surrogates so that addresses are
            // counted as they are sent.
            using (MemoryStream stream = new MemoryStream())
            {
                BinaryFormatter formatter = CreateFormatter();
                formatter.Serialize(stream, value);
                return stream.Length;
            }
        }

        /// <summary>
        /// IP addresses travel as their bytes and scope: the runtime's read-only instances
        /// (IPAddress.Any, Loopback, ...) cannot be serialized as they are, and an address's cached
        /// text would otherwise change the size of what is sent. DNS end points, which are not
        /// serializable, travel as their host name and port. What is read back may hold only the
        /// types that messages are made of (MessageTypeBinder), as the bytes come from the network.
        /// </summary>
        private static BinaryFormatter CreateFormatter()
        {
            return new BinaryFormatter { SurrogateSelector = new AddressSurrogateSelector(), Binder = new MessageTypeBinder() };
        }

        /// <summary>
        /// Lets in this product's own types, exceptions, and the framework's values and generic
        /// collections of them; any other type is refused before an object of it is made.
        /// </summary>
        private class MessageTypeBinder : SerializationBinder
        {
            /// <summary>
            /// Exact types allowed besides primitives, enums, exceptions and generic collections;
            /// the last entry is looked up by name because it is internal to the runtime assembly
            /// that defines Exception.
            /// </summary>
            private static readonly Type[] FrameworkTypes =
            {
                typeof(string), typeof(decimal), typeof(DateTime), typeof(TimeSpan), typeof(Guid), typeof(Version),
                typeof(Nullable<>), typeof(EndPoint), typeof(IPEndPoint), typeof(Exception).Assembly.GetType("System.Collections.ListDictionaryInternal")
            };

            public override Type BindToType(string assemblyName, string typeName)
            {
                // throwOnError is false, so an unknown type yields null and is refused with the
                // same SerializationException as a forbidden one.
                Type type = Type.GetType(typeName + ", " + assemblyName, false);
                if (type == null || !IsAllowed(type)) throw new SerializationException($"Type '{typeName}' is not allowed in a message");

                return type;
            }

            private static bool IsAllowed(Type type)
            {
                // Array and closed generic types are judged by their parts. List<int> passes
                // because List<> is in System.Collections.Generic and int is primitive;
                // Dictionary<string, Version[]> needs Dictionary<,>, string and Version each to
                // pass.
                if (type.IsArray) return IsAllowed(type.GetElementType());
                if (type.IsGenericType && !type.IsGenericTypeDefinition) return IsAllowed(type.GetGenericTypeDefinition()) && type.GetGenericArguments().All(IsAllowed);

                // The assembly-name test admits every type from an assembly whose name begins with
                // Talbevia, whatever its namespace.
                return type.IsPrimitive || type.IsEnum || typeof(Exception).IsAssignableFrom(type) || FrameworkTypes.Contains(type)
                    || type.Namespace == "System.Collections.Generic" || type.Assembly.GetName().Name.StartsWith("Talbevia");
            }
        }

        /// <summary>
        /// One object is both the selector and the surrogate it hands out. Reading never comes back
        /// here, because GetObjectData changes the written type to a holder class that this
        /// selector does not match.
        /// </summary>
        private class AddressSurrogateSelector : ISurrogateSelector, ISerializationSurrogate
        {
            private ISurrogateSelector _next;

            public void ChainSelector(ISurrogateSelector selector) => _next = selector;

            public ISurrogateSelector GetNextSelector() => _next;

            public ISerializationSurrogate GetSurrogate(Type type, StreamingContext context, out ISurrogateSelector selector)
            {
                selector = this;
                // IsAssignableFrom also catches types derived from IPAddress; every other type
                // gets null, so the formatter serializes it normally.
                return typeof(IPAddress).IsAssignableFrom(type) || type == typeof(DnsEndPoint) ? this : null;
            }

            public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
            {
                if (obj is DnsEndPoint endPoint)
                {
                    info.SetType(typeof(SerializedDnsEndPoint));
                    info.AddValue(nameof(SerializedDnsEndPoint.Host), endPoint.Host);
                    info.AddValue(nameof(SerializedDnsEndPoint.Port), endPoint.Port);
                    return;
                }

                var address = (IPAddress)obj;
                info.SetType(typeof(SerializedAddress));
                info.AddValue(nameof(SerializedAddress.Bytes), address.GetAddressBytes());
                // ScopeId is read only for IPv6 because IPAddress throws on it for IPv4; IPv4
                // addresses carry 0.
                info.AddValue(nameof(SerializedAddress.ScopeId), address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6 ? address.ScopeId : 0L);
            }

            public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
            {
                // Deserialization does not reach this: the SetType calls above make the stream
                // name the holder types, for which GetSurrogate returns null.
                throw new NotSupportedException();
            }
        }

        [Serializable]
        private class SerializedAddress : IObjectReference
        {
            public byte[] Bytes;
            public long ScopeId;

            public object GetRealObject(StreamingContext context)
            {
                // The formatter replaces this holder with the result after reading. Four bytes
                // give an IPv4 address; any other length goes to the IPv6 constructor with the
                // scope, and that constructor accepts only 16 bytes.
                return Bytes.Length == 4 ? new IPAddress(Bytes) : new IPAddress(Bytes, ScopeId);
            }
        }

        [Serializable]
        private class SerializedDnsEndPoint : IObjectReference
        {
            public string Host;
            public int Port;

            public object GetRealObject(StreamingContext context)
            {
                // Only host and port travel, so a DnsEndPoint created with a specific address
                // family comes back with AddressFamily.Unspecified.
                return new DnsEndPoint(Host, Port);
            }
        }
    }
}
