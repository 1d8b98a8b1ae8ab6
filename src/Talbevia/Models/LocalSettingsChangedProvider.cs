namespace Talbevia.Models
{
    using System.ComponentModel.Composition;
    using Microsoft.Practices.Prism.PubSubEvents;

    /// <summary>
    /// Tells the app when the user's settings are loaded and saved.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class LocalSettingsChangedProvider : SettingsChangedProvider<LocalSettings>
    {
        [ImportingConstructor]
        public LocalSettingsChangedProvider(LocalSettingsProvider provider, IEventAggregator eventAggregator)
            : base(provider, eventAggregator)
        {
        }
    }
}
