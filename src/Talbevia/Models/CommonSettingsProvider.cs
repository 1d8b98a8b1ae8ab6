namespace Talbevia.Models
{
    using System;
    using System.ComponentModel.Composition;
    using System.Linq;
    using Calnolin.Windows.Input;
    using Common;
    using Infrastructure.Settings;

    /// <summary>
    /// The machine's settings file, the one the service loads, so what the app saves the service
    /// hosts with. The settings dialog saves it (Apply) and reads it again (Discard).
    /// </summary>
    [Export]
    [Export(typeof(ISettingsManagerProvider))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class CommonSettingsProvider : ObservableSettingsProvider<CommonSettings>, ISettingsManagerProvider
    {
        public CommonSettingsProvider()
            : base(SettingsHelper.GetSettingsFilePattern(), s => s.Section<GeneralSettings>(), s => s.Section<HostSideSettings>(), s => s.Section<ClientSideSettings>())
        {
            foreach (var section in Sections)
            {
                section.ErrorsChanged += (sender, args) => ValidationResultsChanged?.Invoke(this, EventArgs.Empty);
            }

            ApplyCommand = new DelegateUICommand(Save, () => IsModified && !Sections.Any(s => s.HasErrors)) { Title = "Apply" };
            DiscardCommand = new DelegateUICommand(Load, () => IsModified) { Title = "Discard" };
        }

        public event EventHandler ValidationResultsChanged;

        public IUICommand ApplyCommand { get; }

        public IUICommand DiscardCommand { get; }
    }
}
