// Example: the installer host's part and no more. It composes the pages that the plug-in
// Talbevia.Bootstrapper.UI exports through MEF and walks them in order: each is initialized when it
// comes, asked whether to be shown, then passed (silent and passive runs, when it agrees) or shown
// until it asks for the next page. WPF runs on Windows only: this builds anywhere, runs where WPF does.
//   InstallerHost.exe [silent|passive]
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Xeam.UI.Extension;
using Xeam.UI.Extension.Engine;
using Xeam.UI.Extension.ModelExtender;
using Xeam.VisualInstaller;
using Xeam.VisualInstaller.Localization;

namespace InstallerHost
{
    internal static class Program
    {
        // The bundle's page sequence.
        private static readonly string[] PageOrder = { "InstallationModeSelectPage", "SettingsPage", "ConclusionPage" };

        [STAThread]
        private static void Main(string[] args)
        {
            var display = args.FirstOrDefault();
            var model = new InstallerModel();
            var strings = new Dictionary<string, string> { { "Button_Cancel", "Cancel" }, { "Button_Previous", "Back" } };
            var mainViewModel = new MainWindowViewModel(model, InstallationMode.Install, new LocalizationReader(strings));

            // The bundle's packages, as the engine's detection reports them.
            PackageManager.Current.Packages.Add(new EnginePackage { DisplayName = "Talbevia", Bundles = { "Default", "Tupical" }, AvailableActions = { PackageAction.Install, PackageAction.Ignore } });
            PackageManager.Current.Packages.Add(new EnginePackage { DisplayName = "Talbevia Service", Bundles = { "Default", "Tupical", "DefaultSkip" }, AvailableActions = { PackageAction.Install, PackageAction.Ignore } });
            PackageManager.Current.Packages.Add(new EnginePackage { DisplayName = "Talbevia Notifier", Bundles = { "Tupical" }, AvailableActions = { PackageAction.Install, PackageAction.Ignore } });

            var catalog = new DirectoryCatalog(AppDomain.CurrentDomain.BaseDirectory, "Talbevia.Bootstrapper.UI.dll");
            var pages = new CompositionContainer(catalog).GetExportedValues<IBootstrapperPage>().ToDictionary(page => page.PageName);
            var remaining = new Queue<IBootstrapperPage>(PageOrder.Select(name => pages[name]));

            // The window: the shown page above the host's Next button, which takes the page's own Next
            // command when its view model has one.
            var content = new ContentControl();
            var next = new Button { Content = "Next", HorizontalAlignment = HorizontalAlignment.Right };
            next.SetBinding(Button.CommandProperty, new Binding("NextCommand") { FallbackValue = new DelegateUICommand(mainViewModel.NextPage, () => true) });
            var panel = new DockPanel();
            DockPanel.SetDock(next, Dock.Bottom);
            panel.Children.Add(next);
            panel.Children.Add(content);
            var window = new Window { Title = "Talbevia Setup", Width = 600, Height = 400, Content = panel };

            void ShowNextPage(object sender, EventArgs e)
            {
                while (remaining.Count > 0)
                {
                    var page = remaining.Dequeue();
                    page.Initialize(mainViewModel);
                    if (!page.OnBeforeShowPage() || (display == "silent" ? page.OnSilentInstall() : display == "passive" && page.OnPassiveInstall()))
                    {
                        continue;
                    }

                    panel.DataContext = page.Page.DataContext;
                    content.Content = page.Page;
                    return;
                }

                window.Close();
            }

            mainViewModel.NextPageRequested += ShowNextPage;
            ShowNextPage(null, EventArgs.Empty);
            if (content.Content != null)
            {
                new Application().Run(window);
            }

            // What the host hands to the engine.
            Console.WriteLine("BundleMode=" + model.Variables["BundleMode"]);
            foreach (var package in PackageManager.Current.Packages)
            {
                Console.WriteLine(package.DisplayName + ": " + package.SelectedAction);
            }
        }
    }
}
