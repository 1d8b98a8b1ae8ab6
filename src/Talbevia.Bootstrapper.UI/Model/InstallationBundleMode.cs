/*
 * Defines the installation modes stored in the BundleMode variable and used to filter packages,
 * with Display metadata giving each a caption, description and sort order.
 */
using System;
using Xeam.UI.Extension;
using Xeam.UI.Extension.ModelBinding;
using Xeam.UI.Extension.Variables;

using Xeam.UI.Extension.Controls.InstallActionsSelector.Components;
using System.ComponentModel.DataAnnotations;

namespace Talbevia.Bootstrapper.UI.Model
{
    /// <summary>
    /// Custom is zero, so under Flags it is the value with no bits set, while Default and Tupical
    /// combine to 3.
    /// </summary>
    [Flags]
    public enum InstallationBundleMode : int
    {
        [Display(Name = "Custom", Description = "Choose components to be installed and their settings. Recommended for advanced users.", Order = 40)]
        Custom = 0,

        [Display(Name = "Default", Description = "Default list of program components with default settings.", Order = 10)]
        Default = 1,

        [Display(Name = "All-in-one", Description = "All program components will be installed to the default locations.", Order = 30)]
        Tupical = 2,
    }
}
