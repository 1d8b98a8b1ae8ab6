// Stand-in for the installer host (Xeam.VisualInstaller): the base of a page's view model, giving it
// what the main window holds, the step to the next page, and the hooks for silent and passive runs.
using Xeam.UI.Extension.Engine;
using Xeam.UI.Extension.ModelBinding;
using Xeam.UI.Extension.ModelExtender;
using Xeam.VisualInstaller.Localization;

namespace Xeam.VisualInstaller
{
    public abstract class PageViewModelBase : BindableObject
    {
        private readonly MainWindowViewModel mainViewModel;

        protected PageViewModelBase(MainWindowViewModel mainViewModel)
        {
            this.mainViewModel = mainViewModel;
        }

        public InstallerModel Model => mainViewModel.Model;

        public InstallationMode InstallationMode => mainViewModel.InstallationMode;

        public LocalizationReader LocalizationReader => mainViewModel.LocalizationReader;

        public void NextPage() => mainViewModel.NextPage();

        /// <summary>
        /// True when the page may pass without user input in a passive run.
        /// </summary>
        public abstract bool OnPassiveMode();

        /// <summary>
        /// True when the page may pass without user input in a silent run.
        /// </summary>
        public abstract bool OnSilentMode();
    }
}
