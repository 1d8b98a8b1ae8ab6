// Stand-in for the NAT reflector server that Talbevia.Communication's NatTool asks how it sees the caller: it answers
// every connection with the caller's address as it sees it, framed as NatTool reads it (a
// MessageHeader and the BinaryEncoding of an IPEndPoint), then closes the connection.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Talbevia.Networking;
using Talbevia.Networking.Extensions;

namespace NatReflector
{
    public class NatReflector
    {
        private readonly System.Net.Sockets.TcpListener _listener;

        public NatReflector(IPEndPoint endPoint)
        {
            _listener = new System.Net.Sockets.TcpListener(endPoint);
        }

        public IPEndPoint LocalEndPoint => (IPEndPoint)_listener.LocalEndpoint;

        /// <summary>
        /// Usage: NatReflector [port] — listens on 127.0.0.1 at the port (51150 when none is given)
        /// until the input ends.
        /// </summary>
        public static void Main(string[] args)
        {
            var reflector = new NatReflector(new IPEndPoint(IPAddress.Loopback, args.Length > 0 ? int.Parse(args[0]) : 51150));
            reflector.Start();
            Console.WriteLine($"NAT reflector listening on {reflector.LocalEndPoint}");
            Console.In.ReadToEnd();
            reflector.Stop();
        }

        public void Start()
        {
            _listener.Start();
            Task.Run(AcceptAsync);
        }

        public void Stop()
        {
            _listener.Stop();
        }

        private async Task AcceptAsync()
        {
            while (true)
            {
                System.Net.Sockets.TcpClient client;
                try
                {
                    client = await _listener.AcceptTcpClientAsync();
                }
                catch (Exception)
                {
                    return;
                }

                using (client)
                {
                    var seen = (IPEndPoint)client.Client.RemoteEndPoint;
                    var body = new byte[BinaryEncoding.GetSize(seen)];
                    BinaryEncoding.Encode(seen, body);

                    var stream = client.GetStream();
                    var header = new MessageHeader { Size = body.Length, Encryption = Encryptors.None }.ToByteArray();
                    await stream.WriteAsync(header, 0, header.Length);
                    await stream.WriteAsync(body, 0, body.Length);
                }
            }
        }
    }
}
