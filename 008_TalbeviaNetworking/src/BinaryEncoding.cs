using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using DotNetty.Buffers;

namespace Talbevia.Networking
{
    public static class BinaryEncoding
    {
        public static object Decode(Stream stream)
        {
            if (stream == null) throw new ArgumentNullException(nameof(stream));

            BinaryFormatter formatter = new BinaryFormatter();
            return formatter.Deserialize(stream);
        }

        public static object Decode(byte[] buffer)
        {
            using (MemoryStream stream = new MemoryStream(buffer, false))
            {
                return Decode(stream);
            }
        }

        public static object Decode(IByteBuffer buffer)
        {
            using (OutputByteBufferStream stream = new OutputByteBufferStream(buffer))
            {
                return Decode(stream);
            }
        }

        public static void Encode(object value, Stream stream)
        {
            if (value == null) throw new ArgumentNullException(nameof(value));
            if (stream == null) throw new ArgumentNullException(nameof(stream));

            BinaryFormatter formatter = new BinaryFormatter();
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
            using (MemoryStream stream = new MemoryStream(buffer))
            {
                Encode(value, stream);
            }
        }

        public static long GetSize<T>(T value) where T : class
        {
            using (MemoryStream stream = new MemoryStream())
            {
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Serialize(stream, value);
                return stream.Length;
            }
        }
    }
}
