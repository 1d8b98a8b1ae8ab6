// Stand-in for the installer host's controls (Xeam.UI.Extension.Controls.InstallActionsSelector): the
// routed event data naming the package whose action was changed.
using System.Windows;
using Xeam.UI.Extension.Engine;

namespace Xeam.UI.Extension.Controls.InstallActionsSelector.Components
{
    public delegate void EnginePackageEventHandler(object sender, EnginePackageEventArgs e);

    public class EnginePackageEventArgs : RoutedEventArgs
    {
        public EnginePackageEventArgs(RoutedEvent routedEvent, EnginePackage package) : base(routedEvent)
        {
            Package = package;
        }

        public EnginePackage Package { get; }
    }
}
