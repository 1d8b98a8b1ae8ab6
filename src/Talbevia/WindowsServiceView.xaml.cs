using System.ComponentModel.Composition;
using Calnolin.Presentation;

namespace Talbevia
{
    /// <summary>
    /// The settings page of the Windows service: install, uninstall, start, stop and restart it.
    /// </summary>
    [Export(typeof(WindowsServiceView))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class WindowsServiceView : IHeaderedItem
    {
        [ImportingConstructor]
        public WindowsServiceView(Models.WindowsServiceProvider windowsServiceProvider)
        {
            InitializeComponent();
            DataContext = windowsServiceProvider;
        }

        public string Header => "Service";

        public string Description => "Windows service";
    }
}
