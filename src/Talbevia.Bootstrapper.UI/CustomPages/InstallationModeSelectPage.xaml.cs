using System.ComponentModel.Composition;
using Xeam.VisualInstaller;

namespace Talbevia.Bootstrapper.UI.CustomPages
{
    /// <summary>
    /// Interaction logic for InstallationModeSelectPage.xaml
    /// </summary>
    [Export(typeof(IBootstrapperPage))]
    public partial class InstallationModeSelectPage : System.Windows.Controls.UserControl, IBootstrapperPage
    {
        InstallationModeSelectPageViewModel _model;

        public InstallationModeSelectPage()
        {
            InitializeComponent();
        }

        #region IBootstrapperPage

        public System.Windows.FrameworkElement Page { get { return this; } }

        public string PageName { get { return "InstallationModeSelectPage"; } }

        /// <summary>
        /// Initialize ViewModel.
        /// </summary>
        public void Initialize(MainWindowViewModel mainViewModel)
        {
            this._model = new InstallationModeSelectPageViewModel(mainViewModel);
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
            return true;
        }

        #endregion
    }
}
