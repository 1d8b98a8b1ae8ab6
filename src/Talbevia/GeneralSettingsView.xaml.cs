using System.ComponentModel.Composition;
using Calnolin.Presentation;

namespace Talbevia
{
    /// <summary>
    /// The settings page of the connections: the network, the signaling server, the viewer.
    /// </summary>
    [Export(typeof(GeneralSettingsView))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class GeneralSettingsView : IHeaderedItem
    {
        [ImportingConstructor]
        public GeneralSettingsView(ConnectionSettingsView connectionSettingsView)
        {
            InitializeComponent();
            Content = connectionSettingsView;
        }

        public string Header => "General";

        public string Description => "General settings";
    }
}
