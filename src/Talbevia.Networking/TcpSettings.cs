using System;

namespace Talbevia.Networking
{
    public class TcpSettings : NetworkNodeSettingsBase
    {
        public TcpSettings()
        {
            BackLog = 100;
        }

        /// <summary>
        /// Used by Clone. A property added to this class must also be copied here, or clones lose
        /// it.
        /// </summary>
        protected TcpSettings(TcpSettings settings) : base(settings)
        {
            ReuseAddress = settings.ReuseAddress;
            ReusePort = settings.ReusePort;
            BackLog = settings.BackLog;
        }

        public bool ReuseAddress { get; set; }

        public bool ReusePort { get; set; }

        /// <summary>
        /// Connections a listener queues before it accepts them.
        /// </summary>
        public int BackLog { get; set; }

        public override object Clone()
        {
            return new TcpSettings(this);
        }
    }
}
