/*
 * Supplies the connection settings view with the general and client-side settings sections read
 * from the common settings provider. It is exported under the same contract the view imports, with
 * a new instance for each import. Both sections are loaded once imports are satisfied and reloaded
 * whenever the base class reports a settings change, and each is exposed through a registered
 * property.
 */
using System.ComponentModel.Composition;
using Talbevia.Infrastructure.Settings;
using Talbevia.Models;
using Calnolin;
using Calnolin.Application;
using Calnolin.Validation;
using Property = Calnolin.Property;

namespace Talbevia
{
    [Export("ViewModel", typeof(ConnectionSettingsView))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ConnectionSettingsViewModel : SettingsObserverViewModel
    {
        public static readonly IProperty ClientSideSettingsProperty = Property.Register(new Property<ClientSideSettings>
        {
            Name = "ClientSideSettings",
            OwnerType = typeof(ConnectionSettingsViewModel),
            DefaultValueAction = () => (default(ClientSideSettings))
        });

        public ClientSideSettings ClientSideSettings
        {
            get { return (ClientSideSettings)GetValue(ClientSideSettingsProperty); }
            set { SetValue(ClientSideSettingsProperty, value); }
        }

        public static readonly IProperty GeneralSettingsProperty = Property.Register(new Property<GeneralSettings>
        {
            Name = "GeneralSettings",
            OwnerType = typeof(ConnectionSettingsViewModel),
            DefaultValueAction = () => (default(GeneralSettings))
        });
        public GeneralSettings GeneralSettings
        {
            get { return (GeneralSettings)GetValue(GeneralSettingsProperty); }
            set { SetValue(GeneralSettingsProperty, value); }
        }
        public override void OnImportsSatisfied()
        {
            base.OnImportsSatisfied();
            // Runs after the base finishes its import handling, so the sections are read as soon
            // as composition completes.
            UpdateSettings();
        }

        protected override void OnSettingsModified(RestrictedCompositeSettings settings)
        {
            // The changed settings argument is not used; both sections are re-read from the
            // provider instead.
            UpdateSettings();
        }

        private void UpdateSettings()
        {
            GeneralSettings = CommonSettingsProvider.Settings.Section<GeneralSettings>();
            ClientSideSettings = CommonSettingsProvider.Settings.Section<ClientSideSettings>();
        }

    }
}
