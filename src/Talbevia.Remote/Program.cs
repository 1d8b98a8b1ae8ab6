using System.Threading;
using Talbevia.Communication;

namespace Talbevia.Remote
{
    /// <summary>
    /// The helper that the host's ControllerProcess starts: it connects back to the host and feeds
    /// the grab engine the viewers' network entries until the host tells it to exit or goes away.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            var options = RemoteProcessOptions.Setup(args, "Talbevia.Remote");
            if (options == null)
            {
                return 1;
            }

            var exit = new ManualResetEventSlim();
            var client = new GrabEngineClient(options.Port);
            client.Exit += _ => exit.Set();

            client.StartAsync().Wait();
            exit.Wait();
            client.StopAsync().Wait();

            return 0;
        }
    }
}
