namespace Talbevia.Models
{
    using System.ComponentModel.Composition;
    using AggregatorEvents;
    using Microsoft.Practices.Prism.PubSubEvents;

    /// <summary>
    /// Tells the app (the event aggregator) when the user's settings are loaded and saved.
    /// Settings loaded before it was made are told at once.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class LocalSettingsChangedProvider
    {
        [ImportingConstructor]
        public LocalSettingsChangedProvider(LocalSettingsProvider provider, IEventAggregator eventAggregator)
        {
            provider.Loaded += (sender, args) => eventAggregator.GetEvent<SettingsLoadedEvent>().Publish(provider.Settings);
            provider.Saved += (sender, args) => eventAggregator.GetEvent<SettingsSavedEvent>().Publish(provider.Settings);

            if (provider.IsSettingsLoaded)
            {
                eventAggregator.GetEvent<SettingsLoadedEvent>().Publish(provider.Settings);
            }
        }
    }
}
