namespace Talbevia.Models
{
    using AggregatorEvents;
    using Infrastructure.Settings;
    using Microsoft.Practices.Prism.PubSubEvents;

    /// <summary>
    /// Tells the app (the event aggregator) when a provider's settings are loaded and saved.
    /// Settings loaded before it was made are told at once.
    /// </summary>
    public abstract class SettingsChangedProvider<T>
        where T : RestrictedCompositeSettings, new()
    {
        protected SettingsChangedProvider(ObservableSettingsProvider<T> provider, IEventAggregator eventAggregator)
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
