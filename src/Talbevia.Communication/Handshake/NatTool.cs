/*
 * Probes the NAT in front of this host by connecting three times over TCP to a server that replies
 * with the public endpoint it saw. Each reply is a MessageHeader followed by an encoded
 * IPEndPoint, read until the fixed reply size is reached. The local endpoint and the reported
 * public endpoint of each probe are kept as a pair. Port preservation is reported only when all
 * three pairs have equal ports, and the public address comes from the first probe.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Talbevia.Networking;

namespace Talbevia.Communication.Handshake
{
    public static class NatTool
    {
        public static async Task<NatDescription> GetNatInfoAsync(IPEndPoint serverEndPoint)
        {
            if (serverEndPoint == null)
            {
                throw new ArgumentNullException(nameof(serverEndPoint));
            }

            var endPoints = new List<Tuple<IPEndPoint, IPEndPoint>>();
            var headerSize = Marshal.SizeOf<MessageHeader>();
            // The reply length is the header plus the encoded size of an IPv4 endpoint; the loop
            // below reads exactly that many bytes per probe.
            var replySize = headerSize + BinaryEncoding.GetSize(new IPEndPoint(IPAddress.Any, 0));
            var buffer = new byte[replySize];

            for (var i = 0; i < 3; i++)
            {
                using (var client = new System.Net.Sockets.TcpClient())
                {
                    var socket = client.Client;

                    await socket.ConnectAsync(serverEndPoint);

                    var receivedSize = 0;

                    while (receivedSize != buffer.Length)
                    {
                        var segment = new ArraySegment<byte>(buffer, receivedSize, buffer.Length - receivedSize);
                        var size = await socket.ReceiveAsync(segment, SocketFlags.None);

                        // A zero-byte read means the server closed early; without this check the
                        // loop would spin forever.
                        if (size == 0)
                        {
                            throw new EndOfStreamException($"NAT server {serverEndPoint} closed the connection before its whole reply");
                        }

                        receivedSize += size;
                    }

                    // Only the bytes after the header are decoded.
                    var publicEndPoint = (IPEndPoint) BinaryEncoding.Decode(new ArraySegment<byte>(buffer, headerSize, buffer.Length - headerSize).ToArray());

                    endPoints.Add(Tuple.Create((IPEndPoint) socket.LocalEndPoint, publicEndPoint));
                }
            }

            var portMapping = NatPortMapping.Unknown;

            // Check for port preservation
            if (endPoints.All(p => p.Item1.Port == p.Item2.Port))
            {
                portMapping = NatPortMapping.PortPreservation;
            }

            return new NatDescription(endPoints[0].Item2.Address, portMapping);
        }
    }
}
