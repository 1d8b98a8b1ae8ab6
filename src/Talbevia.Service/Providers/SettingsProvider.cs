/*
 * Supplies the service's shared settings object: common settings that an XML serializer and a file
 * vault read and write, with the logger wrapped under this class name and the general and
 * host-side sections requested at construction.
 */
namespace Talbevia.Service.Providers
{
    using System.ComponentModel.Composition;

    using Talbevia.Infrastructure.Settings;

    using Calnolin.Application;
    using Calnolin.Application.Settings.Serializers;
    using Calnolin.Application.Settings.Vaults;

    using Talbevia.Common;
    using Talbevia.Common.Logging;

    /// <summary>
    /// The shared creation policy means the container builds one instance, so the host controller
    /// and every other importer see the same settings.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal class SettingsProvider : ApplicationSettingsProvider<CommonSettings>
    {
        #region Constructors

        /// <summary>
        /// Settings are serialized as XML and stored in files that match the settings file pattern.
        /// </summary>
        [ImportingConstructor]
        public SettingsProvider(
            LoggerProvider loggerProvider)
            : base(
                  new XMLSerializer(), 
                  new FileVault(SettingsHelper.GetSettingsFilePattern()))
        {
            Logger = TalbeviaLogManager.WrapLogger(loggerProvider.Logger, typeof(SettingsProvider).Name);
            
            //generate defaults here
            Settings.Section<GeneralSettings>();
            Settings.Section<HostSideSettings>();
        }

        #endregion

        #region Properties

        private Calnolin.Logging.ILogger Logger { get; }

        #endregion
    }
}
