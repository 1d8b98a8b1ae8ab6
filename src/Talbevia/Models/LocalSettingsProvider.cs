namespace Talbevia.Models
{
    using System;
    using System.ComponentModel.Composition;
    using System.IO;
    using Common;

    /// <summary>
    /// The user's settings file (the session's state, the connections history), in the user's
    /// settings folder; saved when the app exits.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class LocalSettingsProvider : ObservableSettingsProvider<LocalSettings>
    {
        public LocalSettingsProvider()
            : base(Path.Combine(SettingsHelper.GetSettingsFolder(Environment.SpecialFolder.LocalApplicationData), "{0}.xml"), s => s.Section<SessionSettings>())
        {
        }
    }
}
