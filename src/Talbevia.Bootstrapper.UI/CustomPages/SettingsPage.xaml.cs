using System.ComponentModel.Composition;
using Xeam.VisualInstaller;
using Xeam.UI.Extension.Controls.InstallActionsSelector.Components;

namespace Talbevia.Bootstrapper.UI.CustomPages
{
    /// <summary>
    /// Interaction logic for SettingsPage.xaml
    /// </summary>
    [Export(typeof(IBootstrapperPage))]
    public partial class SettingsPage : System.Windows.Controls.UserControl, IBootstrapperPage
    {
        SettingsPageViewModel _model;

        public SettingsPage()
        {
            InitializeComponent();
            // Selector controls inside the page raise this routed event; catching it here lets
            // Next be re-evaluated whenever any package's action changes.
            this.AddHandler(Xeam.UI.Extension.Controls.InstallActionsSelector.InstallActionsSelector.SelectedActionChangedEvent, new EnginePackageEventHandler(OnPackageSelectedActionChanged));
        }

        #region IBootstrapperPage

        public System.Windows.FrameworkElement Page { get { return this; } }

        public string PageName { get { return "SettingsPage"; } }

        /// <summary>
        /// Initialize ViewModel.
        /// </summary>
        public void Initialize(MainWindowViewModel mainViewModel)
        {
            // Must run before the page is shown: the silent, passive and action-changed handlers
            // all use this model and would fail while it is null.
            this._model = new SettingsPageViewModel(mainViewModel);
            this.DataContext = this._model; // View-ViewModel: Binding-Roots.
        }

        public bool OnSilentInstall()
        {
            return this._model.OnSilentMode();
        }

        public bool OnPassiveInstall()
        {
            return this._model.OnPassiveMode();
        }

        /// <summary>
        /// This method will be invoked every time before showing a page.
        /// </summary>
        /// <returns>Determine whether the page can be show, if it's return 'false', the page will be skipped.</returns>
        public bool OnBeforeShowPage()
        {
            // Always true, so this page is never skipped, even when the chosen mode yields no
            // packages.
            return true;
        }

        #endregion

        private void OnPackageSelectedActionChanged(object sender, EnginePackageEventArgs e)
        {
            // Re-evaluate whether 'Next' can be clicked.
            _model.NextCommand.RaiseCanExecuteChanged();
        }
    }
}
