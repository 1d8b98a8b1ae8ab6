// Stand-in for the installer host's engine (Xeam.UI.Extension.Engine): a package of the bundle, with
// its bundle tags, the actions the engine offers for it and the one chosen.
using System.Collections.Generic;
using Xeam.UI.Extension.ModelBinding;

namespace Xeam.UI.Extension.Engine
{
    public enum InstallationMode
    {
        Install,
        Uninstall,
        Repair
    }

    public enum PackageAction
    {
        Ignore,
        Install,
        Uninstall,
        Repair
    }

    public class EnginePackage : BindableObject
    {
        public string DisplayName { get; set; }

        public List<string> Bundles { get; } = new List<string>();

        public List<PackageAction> AvailableActions { get; } = new List<PackageAction>();

        public PackageAction SelectedAction
        {
            get => GetValue(() => SelectedAction);
            set => SetValue(() => SelectedAction, value);
        }
    }
}
