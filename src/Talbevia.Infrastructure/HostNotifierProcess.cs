using System.Threading.Tasks;
using Talbevia.Communication;

namespace Talbevia.Infrastructure
{
    /// <summary>
    /// Runs the notifier in the user's session and shows it the host's clients.
    /// </summary>
    public class HostNotifierProcess : RemoteProcess
    {
        private const string ApplicationName = "Talbevia.Notifier.exe";

        public HostNotifierProcess(RemoteProcessSettings settings)
            : base(ApplicationName, settings)
        {
            Clients = new HostClientCollection();
        }

        /// <summary>
        /// The clients the notifier was last given.
        /// </summary>
        public HostClientCollection Clients { get; private set; }

        public Task UpdateClients(HostClientCollection clients)
        {
            Clients = new HostClientCollection(clients);

            return EnqueueDataAsync(Clients);
        }

        /// <summary>
        /// A notifier started again shows the clients at once.
        /// </summary>
        protected override void OnProcessCreated()
        {
            EnqueueData(Clients);
        }
    }
}
