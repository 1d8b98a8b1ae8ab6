/*
 * Host controller exported to MEF that builds the Host from stored settings and mirrors its state
 * into a file. The constructor writes a default ServiceState first, then subscribes to endpoint,
 * state and client updates. Each of these events writes a fresh snapshot holding copies of the
 * endpoints and clients, the current temporary password and a new UpdateToken. CreateHost combines
 * the general and host-side settings sections into HostSettings.
 */
namespace Talbevia.Service.Providers
{
    using System;
    using System.ComponentModel.Composition;

    using AutoMapper;
    
    using Talbevia.Common.Security;
    using Talbevia.Contracts;
    using Talbevia.Infrastructure;
    using Talbevia.Infrastructure.Settings;

    [Export(typeof(IHostController))]
    internal class ServiceHostController : HostController
    {
        /// <summary>
        /// Each write carries a new random UpdateToken, so two snapshots with identical state still
        /// differ in that field.
        /// </summary>
        private static void UpdateServiceState(ServiceHostController controller)
        {
            ServiceState.WriteToFile(
                new ServiceState
                {
                    HostState = controller.HostState,
                    HostEndPoints = new System.Collections.Generic.List<System.Net.EndPoint>(controller.HostEndPoints),
                    HostTemporaryPassword = controller.PasswordProvider.Password,
                    HostClients = new HostClientCollection(controller.HostClients),
                    UpdateToken = Guid.NewGuid()
                });
        }

        [ImportingConstructor]
        public ServiceHostController(
            LoggerProvider loggerProvider,
            SettingsProvider settingsProvider,
            PasswordProvider passwordProvider)
            : base(
                loggerProvider.Logger,
                initializeInConstructor: true)
        {
            //write whatever default state when service is not yet initialized
            ServiceState.WriteToFile(new ServiceState());

            SettingsProvider = settingsProvider;
            PasswordProvider = passwordProvider;

            HostEndPointsUpdated += delegate
            {
                UpdateServiceState(this);
            };

            HostStateChanged += delegate
            {
                UpdateServiceState(this);
            };

            HostClientsUpdated += delegate
            {
                UpdateServiceState(this);
            };
        }

        public PasswordProvider PasswordProvider { get; }

        private SettingsProvider SettingsProvider { get; }

        protected override Host CreateHost()
        {
            var generalSettings = SettingsProvider.Settings.Section<GeneralSettings>();
            var hostSettings = SettingsProvider.Settings.Section<HostSideSettings>();

            // The temporary password from PasswordProvider is always accepted, and the configured
            // host password is added as a second one only when it is set. For example, with no
            // stored password the list holds one entry.
            var passwords = new System.Collections.Generic.List<Password>
                                {
                                    PasswordProvider.Password
                                };

            if (hostSettings.Password != Password.Empty)
            {
                passwords.Add(hostSettings.Password);
            }

            // The TCP endpoint listens on all interfaces at the configured port. Grabber and
            // WebRTC signaling settings are mapped from the settings sections with AutoMapper.
            var parameters = new HostSettings
                                 {
                                     TcpEndPoint =
                                         new System.Net.IPEndPoint(System.Net.IPAddress.Any, generalSettings.Port),
                                     SecuritySettings = new HostSecuritySettings(passwords),
                                     GrabberSettings = Mapper.Map<GrabberSettings>(hostSettings),
                                     WebRtcSignalingSettings = Mapper.Map<Talbevia.Contracts.WebRtcSignalingSettings>(generalSettings)
                                 };

            // The WebRTC endpoint is left unset unless the public host is enabled.
            if (hostSettings.PublicHostEnabled)
            {
                parameters.WebRtcEndPoint = hostSettings.PublicHostEndPoint;
            }

            return new Host(parameters);
        }
    }
}
