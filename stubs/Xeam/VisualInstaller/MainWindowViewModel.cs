// Stand-in for the installer host (Xeam.VisualInstaller): what the host's main window hands every
// page (the model with the engine's variables, the installation mode, the localized strings) and the
// request to move on to the next page.
using System;
using Xeam.UI.Extension.Engine;
using Xeam.UI.Extension.ModelExtender;
using Xeam.VisualInstaller.Localization;

namespace Xeam.VisualInstaller
{
    public class MainWindowViewModel
    {
        public MainWindowViewModel(InstallerModel model, InstallationMode installationMode, LocalizationReader localizationReader)
        {
            Model = model;
            InstallationMode = installationMode;
            LocalizationReader = localizationReader;
        }

        public InstallerModel Model { get; }

        public InstallationMode InstallationMode { get; }

        public LocalizationReader LocalizationReader { get; }

        /// <summary>
        /// Raised when the shown page asks to move on; the host then shows the next page.
        /// </summary>
        public event EventHandler NextPageRequested;

        public void NextPage() => NextPageRequested?.Invoke(this, EventArgs.Empty);
    }
}
