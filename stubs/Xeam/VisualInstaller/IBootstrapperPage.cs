// Stand-in for the installer host (Xeam.VisualInstaller): a page that a plug-in exports through MEF.
// The host initializes each page when it comes to it, asks whether to show it, and in silent and
// passive runs whether it may pass without user input.
using System.Windows;

namespace Xeam.VisualInstaller
{
    public interface IBootstrapperPage
    {
        FrameworkElement Page { get; }

        string PageName { get; }

        void Initialize(MainWindowViewModel mainViewModel);

        bool OnSilentInstall();

        bool OnPassiveInstall();

        bool OnBeforeShowPage();
    }
}
