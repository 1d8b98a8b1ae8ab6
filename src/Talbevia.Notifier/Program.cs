using System;
using System.Windows.Forms;
using Talbevia.Communication;

namespace Talbevia.Notifier
{
    /// <summary>
    /// The notifier that the host controller starts in the user's session while viewers are
    /// connected: it shows who they are until the host tells it to exit or goes away.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            var options = RemoteProcessOptions.Setup(args, "Talbevia.Notifier");
            if (options == null)
            {
                return 1;
            }

            using (var window = new ClientsWindow())
            {
                var client = new ClientsClient(options.Port, window);
                client.Exit += _ => window.BeginInvoke(new Action(window.Close));
                window.Shown += async (sender, e) => await client.StartAsync();

                Application.Run(window);

                client.StopAsync().Wait();
            }

            return 0;
        }
    }
}
