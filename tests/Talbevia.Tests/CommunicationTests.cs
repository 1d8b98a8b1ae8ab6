using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Talbevia.Communication;
using Talbevia.Communication.Handshake;
using Talbevia.Networking;
using DotNetty.Transport.Channels;
using Xunit;

namespace Talbevia.Tests
{
    public class CommunicationTests
    {
        [Fact]
        public async Task RemoteProcessFeedsItsHelperRestartsItAndEndsIt()
        {
            // Runs the helper executable, recording every process it starts and every text it
            // sends back.
            var process = new EchoProcess();
            await process.StartAsync();

            process.EnqueueData("hello");
            Assert.True(NetworkingTests.SpinWaitFor(() => process.Echoes.Contains("echo hello")));

            // A helper that exits is started again, and what is queued meanwhile reaches the new one.
            process.EnqueueData("crash");
            Assert.True(NetworkingTests.SpinWaitFor(() => process.Started.Count == 2));
            process.EnqueueData("again");
            Assert.True(NetworkingTests.SpinWaitFor(() => process.Echoes.Contains("echo again")));
            // The first helper ended with exit code 3, the one it gives after "crash".
            Assert.Equal(3, process.Started.ToArray()[0].ExitCode);

            // A helper that goes while it is written to is started again too.
            process.EnqueueData("crash");
            // Writes every 5 ms until the third helper starts, so some write meets the helper as
            // it goes.
            var feeding = Task.Run(async () =>
            {
                while (process.Started.Count < 3)
                {
                    process.EnqueueData("more");
                    await Task.Delay(5);
                }
            });
            Assert.True(NetworkingTests.SpinWaitFor(() => process.Started.Count == 3));
            await feeding;
            process.EnqueueData("third");
            Assert.True(NetworkingTests.SpinWaitFor(() => process.Echoes.Contains("echo third")));

            await process.StopAsync();
            var last = process.Started.ToArray()[2];
            // A stopped helper must exit within 10 s with code 0, unlike the 3 of a crash.
            Assert.True(last.WaitForExit(10000));
            Assert.Equal(0, last.ExitCode);
        }

        [Fact]
        public async Task NatToolLearnsThePublicAddressFromTheReflector()
        {
            var reflector = new NatReflector.NatReflector(new IPEndPoint(IPAddress.Loopback, 0));
            reflector.Start();

            var nat = await NetworkingTests.Within(NatTool.GetNatInfoAsync(reflector.LocalEndPoint));

            Assert.Equal(IPAddress.Loopback, nat.PublicAddress);
            // Over loopback no translation happens, so the reflector sees the same address and
            // port.
            Assert.Equal(NatPortMapping.PortPreservation, nat.PortMapping);
            reflector.Stop();

            // A server that closes before its whole reply is an error, not a wait without end.
            var closing = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            closing.Start();
            // Accepts one connection and closes it at once, sending nothing back.
            _ = closing.AcceptSocketAsync().ContinueWith(t => t.Result.Close());
            await Assert.ThrowsAsync<EndOfStreamException>(() => NetworkingTests.Within(NatTool.GetNatInfoAsync((IPEndPoint)closing.LocalEndpoint)));
            closing.Stop();
        }

        private class EchoProcess : RemoteProcess
        {
            public EchoProcess() : base("Talbevia.Tests.Helper.exe", new RemoteProcessSettings())
            {
            }

            public ConcurrentQueue<Process> Started { get; } = new ConcurrentQueue<Process>();

            public ConcurrentBag<string> Echoes { get; } = new ConcurrentBag<string>();

            protected override void OnProcessCreated()
            {
                // Queued in start order, so index 0 is the first helper and index 2 the third.
                Started.Enqueue(Process);
            }

            protected override IEnumerable<Func<IChannelHandler>> GetHandlers()
            {
                // A factory, so every helper connection gets a handler of its own.
                yield return () => new DataCallbackDelegateHandler<string>((context, text) =>
                {
                    Echoes.Add(text);
                    return Task.CompletedTask;
                });
            }
        }
    }
}
