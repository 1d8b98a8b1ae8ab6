using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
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
            var process = new EchoProcess();
            await process.StartAsync();

            process.EnqueueData("hello");
            Assert.True(NetworkingTests.SpinWaitFor(() => process.Echoes.Contains("echo hello")));

            // A helper that exits is started again, and what is queued meanwhile reaches the new one.
            process.EnqueueData("crash");
            Assert.True(NetworkingTests.SpinWaitFor(() => process.Started.Count == 2));
            process.EnqueueData("again");
            Assert.True(NetworkingTests.SpinWaitFor(() => process.Echoes.Contains("echo again")));
            Assert.Equal(3, process.Started.ToArray()[0].ExitCode);

            await process.StopAsync();
            var last = process.Started.ToArray()[1];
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
            Assert.Equal(NatPortMapping.PortPreservation, nat.PortMapping);
            reflector.Stop();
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
                Started.Enqueue(Process);
            }

            protected override IEnumerable<Func<IChannelHandler>> GetHandlers()
            {
                yield return () => new DataCallbackDelegateHandle<string>((context, text) =>
                {
                    Echoes.Add(text);
                    return Task.CompletedTask;
                });
            }
        }
    }
}
