using System;
using System.Collections.Generic;
using System.Threading;
using CommandLine;
using Talbevia.Communication;
using Talbevia.Networking;
using DotNetty.Transport.Channels;

namespace Talbevia.Tests.Helper
{
    /// <summary>
    /// A helper process for the RemoteProcess tests: it echoes each string it is sent, exits at once
    /// on "crash", and exits normally on ProcessExitCommand.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            var options = ((Parsed<RemoteProcessOptions>)Parser.Default.ParseArguments<RemoteProcessOptions>(args)).Value;
            var exit = new ManualResetEventSlim();
            var client = new EchoClient(options.Port);
            client.Exit += _ => exit.Set();
            client.StartAsync().Wait();
            exit.Wait();
            client.StopAsync().Wait();

            // Lets DotNetty's loop thread leave its last task: Mono aborts it at exit otherwise,
            // and the abort surfaces as an unhandled exception (exit code 1).
            Thread.Sleep(200);
            return 0;
        }

        private class EchoClient : RemoteProcessClient
        {
            public EchoClient(int port) : base(port)
            {
            }

            protected override IEnumerable<Func<IChannelHandler>> GetHandlers()
            {
                yield return () => new DataCallbackDelegateHandler<string>((context, text) =>
                {
                    if (text == "crash")
                    {
                        Environment.Exit(3);
                    }

                    return context.WriteAndFlushAsync("echo " + text);
                });
            }
        }
    }
}
