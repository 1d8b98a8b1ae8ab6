using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using Talbevia.Common;
using Talbevia.Common.Security;
using Talbevia.Networking;
using Calnolin;

namespace Talbevia.Infrastructure
{
    /// <summary>
    /// What the service tells the desktop app about its host, through a file in the machine's
    /// settings folder that the StateFile lock guards.
    /// </summary>
    [Serializable]
    public class ServiceState
    {
        private static readonly TimeSpan LockTimeout = TimeSpan.FromSeconds(5);

        public ServiceState()
        {
            HostState = HostState.Stopped;
            HostEndPoints = new List<EndPoint>();
            HostClients = new HostClientCollection();
        }

        public HostState HostState { get; set; }

        public List<EndPoint> HostEndPoints { get; set; }

        public Password HostTemporaryPassword { get; set; }

        public HostClientCollection HostClients { get; set; }

        /// <summary>
        /// New with every write, so a reader can tell that the state was written again.
        /// </summary>
        public Guid UpdateToken { get; set; }

        private static string FilePath => Path.Combine(SettingsHelper.GetSettingsFolder(Environment.SpecialFolder.CommonApplicationData), "ServiceState.bin");

        public static void WriteToFile(ServiceState state)
        {
            if (state == null) throw new ArgumentNullException(nameof(state));

            using (AcquireLock())
            {
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                using (var stream = File.Create(FilePath))
                {
                    BinaryEncoding.Encode(state, stream);
                }
            }
        }

        /// <summary>
        /// The state the service wrote last, or null when it has written none.
        /// </summary>
        public static ServiceState ReadFromFile()
        {
            using (AcquireLock())
            {
                if (!File.Exists(FilePath))
                {
                    return null;
                }

                using (var stream = File.OpenRead(FilePath))
                {
                    return (ServiceState)BinaryEncoding.Decode(stream);
                }
            }
        }

        private static IDisposable AcquireLock()
        {
            return Product.AcquireGlobalLock(MutexId.StateFile, LockTimeout) ?? throw new TimeoutException("The service state file is locked");
        }
    }
}
