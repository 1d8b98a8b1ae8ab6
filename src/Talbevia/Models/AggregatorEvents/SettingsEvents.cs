namespace Talbevia.Models.AggregatorEvents
{
    using Infrastructure.Settings;
    using Microsoft.Practices.Prism.PubSubEvents;

    /// <summary>
    /// A settings file was read (at start, or again by Discard).
    /// </summary>
    public class SettingsLoadedEvent : PubSubEvent<RestrictedCompositeSettings>
    {
    }

    public class SettingsSavedEvent : PubSubEvent<RestrictedCompositeSettings>
    {
    }

    /// <summary>
    /// Settings were changed in code (SettingsObserverViewModel.ModifySettings), not yet saved.
    /// </summary>
    public class SettingsModifiedEvent : PubSubEvent<RestrictedCompositeSettings>
    {
    }
}
