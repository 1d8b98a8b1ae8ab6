// Stand-in for the native WebRTC library (WebRTC.Link.Interop): one TCP connection to the signaling server stand-in
// (stubs/SignalingServer). A message is a count of strings and the strings (BinaryWriter); a reply is "OK" and its
// fields, or "ERROR" and the reason. Once the server has joined two peers, the connection carries their frames.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace WebRTC.Link.Interop
{
    internal class SignalingConnection : IDisposable
    {
        private readonly TcpClient _client;

        public SignalingConnection(SignalingServer server)
        {
            var uri = new Uri(server.Url);
            var timeout = server.Timeout == 0 || server.Timeout > int.MaxValue ? Timeout.Infinite : (int)server.Timeout;

            _client = new TcpClient();
            var connect = _client.ConnectAsync(uri.Host, uri.Port);
            if (Task.WhenAny(connect, Task.Delay(timeout)).Result != connect)
            {
                _client.Close();
                throw new TimeoutException($"Signaling server {server.Url} does not answer");
            }

            connect.GetAwaiter().GetResult();
            // Replies are awaited no longer than the server's timeout; Relay lifts the limit.
            _client.ReceiveTimeout = timeout == Timeout.Infinite ? 0 : timeout;
            Reader = new BinaryReader(_client.GetStream());
            Writer = new BinaryWriter(_client.GetStream());
        }

        public BinaryReader Reader { get; }

        public BinaryWriter Writer { get; }

        public IPEndPoint LocalEndPoint => (IPEndPoint)_client.Client.LocalEndPoint;

        public IPEndPoint RemoteEndPoint => (IPEndPoint)_client.Client.RemoteEndPoint;

        public void Send(params string[] fields)
        {
            lock (Writer)
            {
                Writer.Write(fields.Length);
                foreach (var field in fields)
                {
                    Writer.Write(field ?? string.Empty);
                }

                Writer.Flush();
            }
        }

        public string[] Receive()
        {
            var fields = new string[Reader.ReadInt32()];
            for (var i = 0; i < fields.Length; i++)
            {
                fields[i] = Reader.ReadString();
            }

            return fields;
        }

        public string[] Request(params string[] fields)
        {
            Send(fields);
            var reply = Receive();
            if (reply[0] != "OK")
            {
                throw new InvalidOperationException(reply[1]);
            }

            return reply;
        }

        /// <summary>
        /// From here on the connection carries a joined pair's frames, which wait without limit.
        /// </summary>
        public void Relay()
        {
            _client.ReceiveTimeout = 0;
        }

        public void Dispose()
        {
            _client.Close();
        }
    }
}
