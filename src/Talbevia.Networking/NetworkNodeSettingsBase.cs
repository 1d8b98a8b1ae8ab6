using System;
using System.Net;
using Talbevia.Common.Extensions;
using Talbevia.Networking.Extensions;

namespace Talbevia.Networking
{
    /// <summary>
    /// Settings every network node shares; each node type adds its own and clones through the copy
    /// constructor.
    /// </summary>
    public abstract class NetworkNodeSettingsBase : INetworkNodeSettings
    {
        protected NetworkNodeSettingsBase()
        {
            // The defaults are one thread for accepting, one for connections, and a 10-second
            // connect timeout.
            ChildEventLoopCount = 1;
            AcceptEventLoopCount = 1;
            ConnectTimeout = TimeSpan.FromSeconds(10);
        }

        protected NetworkNodeSettingsBase(NetworkNodeSettingsBase settings)
        {
            // A null source throws ArgumentNullException.
            if (settings == null)
            {
                throw new ArgumentNullException(nameof(settings));
            }

            // Derived Clone implementations go through this constructor. Any field added to this
            // class must also be copied here, or clones lose it.
            LocalEndPoint = settings.LocalEndPoint.Clone();
            RemoteEndPoint = settings.RemoteEndPoint.Clone();
            IgnoreDefaultHandlers = settings.IgnoreDefaultHandlers;
            PasswordManager = settings.PasswordManager.Clone<PasswordManager>();
            ChildEventLoopCount = settings.ChildEventLoopCount;
            AcceptEventLoopCount = settings.AcceptEventLoopCount;
            ConnectTimeout = settings.ConnectTimeout;
        }

        public bool IgnoreDefaultHandlers { get; set; }

        public EndPoint LocalEndPoint { get; set; }

        public EndPoint RemoteEndPoint { get; set; }

        public PasswordManager PasswordManager { get; set; }

        /// <summary>
        /// Threads serving the connections.
        /// </summary>
        public uint ChildEventLoopCount { get; set; }

        /// <summary>
        /// Threads accepting connections (listeners only).
        /// </summary>
        public uint AcceptEventLoopCount { get; set; }

        public TimeSpan ConnectTimeout { get; set; }

        public abstract object Clone();
    }
}
