using System.ComponentModel.Composition;
using System.Windows;
using Talbevia.Models;
using Calnolin.Presentation.Resources;
using CommonServiceLocator;

namespace Talbevia
{
    /// <summary>
    /// The main window: this machine's host and the connection to a remote one, and the settings
    /// dialog. The tray icon lives as long as the shell.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class ShellView
    {
        public const string WindowHeader = "Talbevia";

        /// <summary>
        /// The tray icon is imported only to be made with the shell.
        /// </summary>
        [ImportingConstructor]
        public ShellView(HostView hostView, ClientView clientView, TrayIconProvider trayIconProvider)
        {
            InitializeComponent();

            HostContent.Content = hostView;
            ClientContent.Content = clientView;
        }

        public static void ShowWindow()
        {
            ServiceLocator.Current.GetInstance<ShellView>().BringToFront();
        }

        public void ShutdownApp()
        {
            Application.Current.Shutdown();
        }

        private void OnSettingsClick(object sender, RoutedEventArgs e)
        {
            var view = ServiceLocator.Current.GetInstance<ConfigurationView>();
            var window = new Window
            {
                Owner = this,
                Title = "Settings",
                Style = ResourceHelper.GetResource<Style>(Talbevia.Resources.Resources.ConfigurationDialogStyle),
                Content = view
            };

            // The window's own close button goes through the dialog's Close: unsaved settings are
            // discarded once confirmed, or the window stays open. It closes the window itself, so
            // it runs after this closing has been cancelled.
            window.Closing += (s, args) =>
            {
                if (view.ViewModel.DiscardCommand.CanExecute())
                {
                    args.Cancel = true;
                    Dispatcher.BeginInvoke(new System.Action(() => view.ViewModel.CloseCommand.Execute(view)));
                }
            };
            window.ShowDialog();
        }
    }
}
