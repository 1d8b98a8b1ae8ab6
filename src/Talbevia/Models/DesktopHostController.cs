/*
 * Builds the desktop host from stored settings. CreateHost reads the general and host-side
 * sections, assembles the accepted passwords, listens on every IPv4 address at the configured
 * port, and maps the remaining sections into grabber and WebRTC signaling settings through
 * AutoMapper. The single shared instance gets its password and settings providers through MEF
 * property imports after construction, and CreateHost relies on both being set by then.
 */
using System.Collections.Generic;
using System.Net;
using AutoMapper;
using Talbevia.Common.Security;
using Talbevia.Contracts;
using Talbevia.Infrastructure;
using Talbevia.Infrastructure.Settings;
using Calnolin.Application;
using Calnolin.Logging;
using JetBrains.Annotations;
using System.ComponentModel.Composition;

namespace Talbevia.Models
{
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class DesktopHostController : HostController
    {
        [ImportingConstructor]
        public DesktopHostController(ILogger logger) : base(logger, false)
        {
        }

        /// <summary>
        /// Set by MEF only after the constructor returns, so it is still null inside the
        /// constructor.
        /// </summary>
        [Import]
        private PasswordProvider PasswordProvider { get; set; }

        [Import]
        private CommonSettingsProvider SettingsProvider { get; set; }

        protected override Host CreateHost()
        {
            var generalSettings = SettingsProvider.Settings.Section<GeneralSettings>();
            var hostSideSettings = SettingsProvider.Settings.Section<HostSideSettings>();

            // The provider's password is always accepted; the host-side password is only added
            // when set, so an empty one never admits anyone.
            var passwords = new List<Password>{PasswordProvider.Password};
            if (hostSideSettings.Password != Password.Empty) passwords.Add(hostSideSettings.Password);

            var hostSettings = new HostSettings
            {
                TcpEndPoint = new IPEndPoint(IPAddress.Any, generalSettings.Port),
                SecuritySettings = new HostSecuritySettings(passwords),
                GrabberSettings = Mapper.Map<GrabberSettings>(hostSideSettings),
                WebRtcSignalingSettings = Mapper.Map<WebRtcSignalingSettings>(generalSettings)
            };

            // Without this the host has no public WebRTC endpoint, and the stored one is ignored.
            if (hostSideSettings.PublicHostEnabled) hostSettings.WebRtcEndPoint = hostSideSettings.PublicHostEndPoint;

            return new Host(hostSettings);
        }
    }
}
