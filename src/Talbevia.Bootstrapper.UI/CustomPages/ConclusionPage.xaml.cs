using System.ComponentModel.Composition;
using Xeam.VisualInstaller;

namespace Talbevia.Bootstrapper.UI.CustomPages
{
    /// <summary>
    /// Interaction logic for ConclusionPage.xaml
    /// </summary>
    [Export(typeof(IBootstrapperPage))]
    public partial class ConclusionPage : System.Windows.Controls.UserControl, IBootstrapperPage
    {
        ConclusionPageViewModel _model;

        public ConclusionPage()
        {
            InitializeComponent();
        }

        #region IBootstrapperPage

        public System.Windows.FrameworkElement Page { get { return this; } }

        public string PageName { get { return "ConclusionPage"; } }

        /// <summary>
        /// Initialize ViewModel.
        /// </summary>
        public void Initialize(MainWindowViewModel mainViewModel)
        {
            this._model = new ConclusionPageViewModel(mainViewModel);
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
