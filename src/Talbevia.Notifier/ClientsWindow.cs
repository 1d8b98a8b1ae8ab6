using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Talbevia.Common.Logging;
using Talbevia.Infrastructure;

namespace Talbevia.Notifier
{
    /// <summary>
    /// A small window that lists the connected clients by host name and address; a name that is
    /// resolved later shows when it arrives.
    /// </summary>
    internal class ClientsWindow : Form
    {
        private readonly BindingList<HostClient> _clients = new BindingList<HostClient>();

        public ClientsWindow()
        {
            Text = "Connected clients";
            ClientSize = new Size(320, 160);
            StartPosition = FormStartPosition.Manual;
            Location = new Point(Screen.PrimaryScreen.WorkingArea.Right - Width, Screen.PrimaryScreen.WorkingArea.Bottom - Height);
            TopMost = true;
            Controls.Add(new ListBox { Dock = DockStyle.Fill, DataSource = _clients });
        }

        public void ShowClients(HostClientCollection clients)
        {
            _clients.Clear();
            foreach (var client in clients)
            {
                _clients.Add(client);
            }

            TalbeviaLogManager.WrapLogger<ClientsWindow>().Info("Showing: " + string.Join(", ", _clients.Select(c => c.ToString())));
        }
    }
}
