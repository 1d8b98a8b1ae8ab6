/*
 * Pairs an audio settings page with its view model through MEF. The view imports a new view model
 * under the "ViewModel" contract keyed to its own type and uses it as its data context. The view
 * model exposes the client-side section of the common settings as a bindable property. It re-reads
 * that section once imports are satisfied and again on every settings modification, so bindings
 * show the current section.
 */
using Talbevia.Infrastructure.Settings;
using Talbevia.Models;
using Calnolin;
using Calnolin.Presentation;
using System.ComponentModel.Composition;
using System.Windows;

namespace Talbevia
{
    [Export(typeof(AudioSettingsView))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class AudioSettingsView : IHeaderedItem
    {
        public string Header => "Audio";
        public string Description => "Audio settings";

        public AudioSettingsView()
        {
            InitializeComponent();
        }

        [Import("ViewModel", typeof(AudioSettingsView))]
        public AudioSettingsViewModel ViewModel
        {
            // Returns null while the data context is unset or holds anything other than an
            // AudioSettingsViewModel.
            get { return DataContext as AudioSettingsViewModel; }
            set { DataContext = value; }
        }
    }

    [Export("ViewModel", typeof(AudioSettingsView))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AudioSettingsViewModel : SettingsObserverViewModel
    {
        public static readonly Calnolin.IProperty ClientSideSettingsProperty = Calnolin.Property.Register<ClientSideSettings>(new Calnolin.Property<ClientSideSettings>
        {
            Name = "ClientSideSettings",
            OwnerType = typeof(AudioSettingsViewModel)
        });

        public ClientSideSettings ClientSideSettings { get { return (ClientSideSettings)GetValue(ClientSideSettingsProperty); } set { SetValue(ClientSideSettingsProperty, value); } }

        #region Overrides of SettingsObserverViewModel

        /// <summary>
        /// Invoked when settings have been modified.
        /// </summary>
        protected override void OnSettingsModified(RestrictedCompositeSettings settings)
        {
            UpdateSettings();
        }

        /// <summary>
        /// Invoked when imports have been satisfied.
        /// </summary>
        public override void OnImportsSatisfied()
        {
            base.OnImportsSatisfied();
            // Loads the section once at composition, because no modification event has fired yet.
            UpdateSettings();
        }

        #endregion

        #region Private methods

        private void UpdateSettings()
        {
            ClientSideSettings = CommonSettingsProvider.Settings.Section<ClientSideSettings>();
        }

        #endregion
    }
}
