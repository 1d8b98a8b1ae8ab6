// Stand-in for the WebRTC signaling server: listens on 127.0.0.1 at the port given as its argument (0 or none: a free
// one) until it is stopped. Point the signaling server URL of the settings at the address it prints.
using System;
using System.Threading;

namespace Signaling
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            var server = new Server(args.Length > 0 ? int.Parse(args[0]) : 0);
            server.Start();
            Console.WriteLine("Signaling server listening on " + server.Url);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
