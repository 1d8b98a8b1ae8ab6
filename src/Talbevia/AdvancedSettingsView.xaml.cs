using System.ComponentModel.Composition;
using Calnolin.Presentation;

namespace Talbevia
{
    /// <summary>
    /// The settings page of the media: the sound the viewer asks for, and the host's screencast.
    /// </summary>
    [Export(typeof(AdvancedSettingsView))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class AdvancedSettingsView : IHeaderedItem
    {
        [ImportingConstructor]
        public AdvancedSettingsView(AudioSettingsView audioSettingsView, ScreencastSettingsView screencastSettingsView)
        {
            InitializeComponent();
            AudioContent.Content = audioSettingsView;
            ScreencastContent.Content = screencastSettingsView;
        }

        public string Header => "Advanced";

        public string Description => "Advanced settings";
    }
}
