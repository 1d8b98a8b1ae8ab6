// Stand-in for the installer host's engine (Xeam.UI.Extension.Engine): the bundle's packages as the
// engine's detection hands them to the host, and the action that carries out an installation mode.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Xeam.UI.Extension.Engine
{
    public class PackageManager
    {
        public static PackageManager Current { get; } = new PackageManager();

        public ObservableCollection<EnginePackage> Packages { get; } = new ObservableCollection<EnginePackage>();

        /// <summary>
        /// The action named like the installation mode when the engine offers it for the package, else Ignore.
        /// </summary>
        public static PackageAction ChooseDefaultAction(InstallationMode mode, IEnumerable<PackageAction> availableActions)
        {
            var action = (PackageAction)Enum.Parse(typeof(PackageAction), mode.ToString());
            return availableActions.Contains(action) ? action : PackageAction.Ignore;
        }
    }
}
