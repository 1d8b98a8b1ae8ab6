namespace Talbevia.Models
{
    using System.ComponentModel.Composition;
    using Infrastructure.Settings;
    using Microsoft.Practices.Prism.PubSubEvents;

    /// <summary>
    /// Tells the app when the machine's settings are loaded and saved.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class CommonSettingsChangedProvider : SettingsChangedProvider<CommonSettings>
    {
        [ImportingConstructor]
        public CommonSettingsChangedProvider(CommonSettingsProvider provider, IEventAggregator eventAggregator)
            : base(provider, eventAggregator)
        {
        }
    }
}
