// Stand-in for the installer host's controls (Xeam.UI.Extension.Controls.InstallActionsSelector): a
// list of a package's available actions that sets the chosen one on the package and tells the page
// through a bubbling routed event.
using System.Windows;
using System.Windows.Controls;
using Xeam.UI.Extension.Controls.InstallActionsSelector.Components;
using Xeam.UI.Extension.Engine;

namespace Xeam.UI.Extension.Controls.InstallActionsSelector
{
    public class InstallActionsSelector : ComboBox
    {
        public static readonly RoutedEvent SelectedActionChangedEvent = EventManager.RegisterRoutedEvent(
            "SelectedActionChanged", RoutingStrategy.Bubble, typeof(EnginePackageEventHandler), typeof(InstallActionsSelector));

        public static readonly DependencyProperty PackageProperty = DependencyProperty.Register(
            nameof(Package), typeof(EnginePackage), typeof(InstallActionsSelector), new PropertyMetadata(OnPackageChanged));

        public EnginePackage Package
        {
            get => (EnginePackage)GetValue(PackageProperty);
            set => SetValue(PackageProperty, value);
        }

        private static void OnPackageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var selector = (InstallActionsSelector)d;
            selector.ItemsSource = selector.Package?.AvailableActions;
            selector.SelectedItem = selector.Package?.SelectedAction;
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            if (Package != null && SelectedItem is PackageAction action && action != Package.SelectedAction)
            {
                Package.SelectedAction = action;
                RaiseEvent(new EnginePackageEventArgs(SelectedActionChangedEvent, Package));
            }
        }
    }
}
