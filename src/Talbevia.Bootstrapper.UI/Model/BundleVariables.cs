using Xeam.UI.Extension.Variables;

namespace Talbevia.Bootstrapper.UI.Model
{
    /// <summary>
    /// The bundle's variables that the pages share.
    /// </summary>
    public static class BundleVariables
    {
        /// <summary>
        /// The installation mode chosen on the mode selection page and read by the settings page.
        /// </summary>
        public static readonly Variable BundleMode = new Variable("BundleMode");

        /// <summary>
        /// The bundle tags that the packages carry.
        /// </summary>
        public static readonly BundleTags Bundles = new BundleTags();
    }
}
