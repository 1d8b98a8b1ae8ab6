using System.Windows;

namespace Talbevia
{
    /// <summary>
    /// The desktop app: the bootstrapper composes and shows it, and saves and frees it on exit.
    /// </summary>
    public partial class App
    {
        private Bootstrapper _bootstrapper;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            _bootstrapper = new Bootstrapper();
            _bootstrapper.Run();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            _bootstrapper?.Exit(e);

            base.OnExit(e);
        }
    }
}
