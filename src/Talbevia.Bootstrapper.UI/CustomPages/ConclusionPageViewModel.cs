/*
 * View model for the last wizard page. Its constructor fills the Cancel and Previous button
 * captions from the LocalizationReader inherited from PageViewModelBase, and it keeps a Title
 * property that this class never assigns. Every property is read and written through the base
 * class GetValue/SetValue store, keyed by the property expression. Both mode overrides answer true
 * unconditionally.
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
using System.Text;
using System.ComponentModel.DataAnnotations;
using Xeam.UI.Extension.ModelBinding;
using System.Windows.Interop;
using System.ComponentModel.Composition;

using Talbevia.Bootstrapper.UI.Model;

namespace Talbevia.Bootstrapper.UI.CustomPages
{
    public class ConclusionPageViewModel : PageViewModelBase
    {
        public ConclusionPageViewModel(MainWindowViewModel mainViewModel) : base(mainViewModel)
        {
            // Captions are read once at construction, so a later change of language is not picked
            // up unless these properties are set again.
            this.ButtonCancelText = this.LocalizationReader.GetString("Button_Cancel");
            this.ButtonPreviousText = this.LocalizationReader.GetString("Button_Previous");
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

        public string Title
        {
            get { return this.GetValue(() => this.Title); }
            set { this.SetValue(() => this.Title, value); }
        }

        #endregion

        #region Mode

        /// <summary>
        /// Returns true for passive and silent runs alike; nothing held by the page affects either
        /// answer.
        /// </summary>
        public override bool OnPassiveMode()
        {
            return true;
        }

        public override bool OnSilentMode()
        {
            return true;
        }
                
        #endregion
    }
}
