/*
 * Backs the settings page that lists installable packages and lets the user pick an action for
 * each. The constructor builds the list from PackageManager.Current.Packages, filtered by the
 * bundle mode stored in the model, and gives each package a default action. NextCommand is enabled
 * only while at least one listed package is not set to Ignore. The SettingsPage view calls
 * NextCommand.RaiseCanExecuteChanged whenever a package's selected action changes, which keeps the
 * button state current.
 */
using Xeam.UI.Extension;
using Xeam.UI.Extension.Variables;
using Xeam.UI.Extension.Controls.InstallActionsSelector.Components;
using Xeam.UI.Extension.Engine;
using Xeam.UI.Extension.ModelExtender;
using Xeam.VisualInstaller;
using Xeam.VisualInstaller.Localization;
using System.Windows.Markup;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Threading;
using System;
using System.Text;
using System.Linq;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using Xeam.UI.Extension.ModelBinding;
using System.Windows.Interop;
using System.ComponentModel.Composition;

using Talbevia.Bootstrapper.UI.Model;

namespace Talbevia.Bootstrapper.UI.CustomPages
{
    public class SettingsPageViewModel : PageViewModelBase
    {
        public SettingsPageViewModel(MainWindowViewModel mainViewModel) : base(mainViewModel)
        {
            this.ButtonCancelText = this.LocalizationReader.GetString("Button_Cancel");
            this.ButtonPreviousText = this.LocalizationReader.GetString("Button_Previous");
            // The predicate reads Packages only when it is evaluated, so creating the command
            // before InitializePackages runs is fine. With an empty list, Any returns false and
            // Next stays disabled.
            this.NextCommand = new DelegateUICommand(NextPage, () => Packages.Any(p => p.SelectedAction != PackageAction.Ignore));
            this.InitializePackages();
        }

        #region Properties

        #region Buttons

        public string ButtonCancelText
        {
            get { return this.GetValue(() => this.ButtonCancelText); }
            set { this.SetValue(() => this.ButtonCancelText, value); }
        }

        public string ButtonPreviousText
        {
            get { return this.GetValue(() => this.ButtonPreviousText); }
            set { this.SetValue(() => this.ButtonPreviousText, value); }
        }

        public DelegateUICommand NextCommand { get; }

        #endregion

        public ObservableCollection<EnginePackage> Packages
        {
            get { return this.GetValue(() => this.Packages); }
            set { this.SetValue(() => this.Packages, value); }
        }

        public string Title
        {
            get { return this.GetValue(() => this.Title); }
            set { this.SetValue(() => this.Title, value); }
        }

        #endregion

        #region Mode

        public override bool OnPassiveMode()
        {
            return true;
        }

        public override bool OnSilentMode()
        {
            return true;
        }
        
        #endregion

        /// <summary>
        /// Once the list is chosen, each package gets its action from ChooseDefaultAction for the
        /// current InstallationMode. A package whose Bundles contains DefaultSkip is then forced to
        /// Ignore, and that override holds only because it runs after the default is assigned.
        /// </summary>
        private void InitializePackages()
        {
            // Starts as an empty collection so the filtering branch can add to it. The Custom and
            // Tupical branch replaces it with the manager's own collection instance, not a copy.
            this.Packages = new ObservableCollection<EnginePackage>();

            // The bundle mode chosen on the mode selection page.
            var bundleMode = BundleVariables.BundleMode.GetValue<InstallationBundleMode>(this.Model, InstallationBundleMode.Custom);

            // Populate the packages
            if (bundleMode == InstallationBundleMode.Custom || bundleMode == InstallationBundleMode.Tupical)
            {
                // "Custom"/"All-in-one" mode.
                this.Packages = PackageManager.Current.Packages;
            }
            else
            {
                // Show packages relate to current bundle mode
                foreach (var package in PackageManager.Current.Packages)
                {
                    // Keeps a package only if its Bundles strings translate to modes that include
                    // the current one. For example, in Default mode a package whose bundles
                    // translate only to Tupical is left out.
                    if (BundleVariables.Bundles.Translate<InstallationBundleMode>(package.Bundles).Contains(bundleMode))
                    {
                        this.Packages.Add(package);
                    }
                }
            }

            // Configure default 'Action' of package.
            foreach (var package in this.Packages)
            {
                package.SelectedAction = PackageManager.ChooseDefaultAction(this.InstallationMode, package.AvailableActions);

                // If Current package give a 'DefaultSkip' value, will be invalid no matter what InstallationMode is selected.
                if (package.Bundles.Contains("DefaultSkip"))
                {
                    package.SelectedAction = PackageAction.Ignore;
                }
            }
        }
        
        private bool CanClickNext()
        {
            return Packages.Any(p => p.SelectedAction != PackageAction.Ignore);
        }
    }
}
