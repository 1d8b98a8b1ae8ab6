/*
 * Supplies a shared, MEF-exported service provider whose Controller carries the default values for
 * the service: its identifier, LocalSystem credentials, automatic start with restart enabled, and
 * an executable path inside the application's base directory.
 */
namespace Talbevia.Models
{
    using System.ComponentModel.Composition;
    using System.ServiceProcess;
    using Infrastructure.Common;
    using Calnolin.Logging;
    using Calnolin.Security.Principal;
    using Calnolin.ServiceProcess;
    using System;
    using System.IO;

    [Export, PartCreationPolicy(CreationPolicy.Shared)]
    public class WindowsServiceProvider : Calnolin.ServiceProcess.WindowsServiceProvider, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// Assigned below as the controller's DefaultIdentifier.
        /// </summary>
        public const string DefaultIdentifier = "TalbeviaService";

        [Import]
        private ILogger Logger { get; set; }

        /// <summary>
        /// The executable path is resolved against the AppDomain base directory, so
        /// Talbevia.Service.exe must sit in that folder for the configured path to point at an
        /// existing file.
        /// </summary>
        public void OnImportsSatisfied()
        {
            // Built after imports so the injected Logger is available to the controller.
            Controller = new WindowsServiceController
            {
                DefaultIdentifier = DefaultIdentifier,
                DefaultCredentials = SystemCredentials.LocalSystem,
                DefaultSettings = new WindowsServiceSettingsEx
                {
                    StartType = ServiceStartMode.Automatic,
                    Description = "Talbevia Service is a Windows service that provides remote access for that machine.",
                    DisplayName = "Talbevia Service",
                    ServiceExecutablePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Talbevia.Service.exe"),
                    DelayedAutoStart = false,
                    AutoRestart = true
                },
                Logger = Logger
            };
        }
    }
}
