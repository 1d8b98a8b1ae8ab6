using System;
using Calnolin;
using Talbevia.Contracts.Attributes;

namespace Talbevia.Contracts
{
    /// <summary>
    /// Not encrypted, so it can be exchanged before keys exist.
    /// </summary>
    [Serializable]
    [IgnoreEncryption]
    public class HostDescriptor
    {
        /// <summary>
        /// API version stamped into every new descriptor.
        /// </summary>
        public static Version CurrentApiVersion = new Version(1, 3);

        public HostDescriptor() : this(Product.Current.Version)
        {
        }

        public HostDescriptor(Version appVersion)
        {
            if (appVersion == null)
            {
                throw new ArgumentNullException(nameof(appVersion));
            }

            AppVersion = appVersion;
            ApiVersion = CurrentApiVersion;
            // New hosts advertise both SRT low latency and TCP by default.
            Capabilities = HostCapabilities.SRTLowLatency | HostCapabilities.TCP;
        }

        public Version ApiVersion { get; }

        public Version AppVersion { get; }

        public HostCapabilities Capabilities { get; set; }
    }
}
