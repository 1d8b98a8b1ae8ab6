/*
 * Backs the page where the user picks an installation mode, and keeps that choice mirrored in
 * BundleVariables.BundleMode on the shared Model. The constructor reads the stored mode and writes
 * it straight back. It then subscribes to its own PropertyChanged, so each later change of
 * SelectedInstallationMode is written to the model as well. Both mode overrides return true.
 */
using System.ComponentModel;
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
using System.Text;
using System.ComponentModel.DataAnnotations;
using Xeam.UI.Extension.ModelBinding;
using System.Windows.Interop;
using System.ComponentModel.Composition;

using Talbevia.Bootstrapper.UI.Model;

namespace Talbevia.Bootstrapper.UI.CustomPages
{
    public class InstallationModeSelectPageViewModel : PageViewModelBase
    {
        public InstallationModeSelectPageViewModel(MainWindowViewModel mainViewModel) : base(mainViewModel)
        {
            this.ButtonCancelText = this.LocalizationReader.GetString("Button_Cancel");
            this.ButtonPreviousText = this.LocalizationReader.GetString("Button_Previous");

            // The initial value is read with InstallationBundleMode.Default as the fallback. This
            // assignment happens before the PropertyChanged handler is attached, so the handler
            // does not store it. The next statement therefore writes it explicitly, and the model
            // holds a value even if the user never changes the selection.
            this.SelectedInstallationMode = BundleVariables.BundleMode.GetValue<InstallationBundleMode>(this.Model, InstallationBundleMode.Default);

            // Let the model know about default value
            BundleVariables.BundleMode.SetValue(this.Model, this.SelectedInstallationMode);

            // Listen to 'PropertyChanged' event.
            this.PropertyChanged += this.OnPropertyChanged;

            this.Initialize();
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

        #endregion

        /// <summary>
        /// Typed as object, so whatever value the binding assigns is passed unchanged to
        /// BundleMode.SetValue by the change handler.
        /// </summary>
        public object SelectedInstallationMode
        {
            get { return this.GetValue(() => this.SelectedInstallationMode); }
            set { this.SetValue(() => this.SelectedInstallationMode, value); }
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
        
        #region EventHandlers

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Matched by the literal property name, so renaming SelectedInstallationMode without
            // updating this string would silently stop the model from being updated.
            if (propertyChangedEventArgs.PropertyName == "SelectedInstallationMode")
            {
                // Store the selected mode in the model.
                BundleVariables.BundleMode.SetValue(this.Model, this.SelectedInstallationMode);
            }
        }

        #endregion

        private void Initialize()
        {
        }
    }
}
