using System;
using Calnolin.Presentation;

namespace Talbevia.Resources
{
    /// <summary>
    /// Descriptors for dialog styles whose dictionary lives in the Convert.Common.Presentation
    /// assembly.
    /// </summary>
    public class Resources : ResourceStorage<Resources>
    {
        #region Properties

        public static ResourceDescriptor AboutDialogStyle
        {
            get { return GetResource(id => new ResourceDescriptor {ID = id, Description = "About dialog style", ResourceType = typeof(System.Windows.Style), ResourceDictionary = DefaultResourceDictionarySource}, "AboutDialogStyle"); }
        }

        public static ResourceDescriptor ConfigurationDialogStyle
        {
            get { return GetResource(id => new ResourceDescriptor {ID = id, Description = "Configuration dialog style", ResourceType = typeof(System.Windows.Style), ResourceDictionary = DefaultResourceDictionarySource}, "ConfigurationDialogStyle"); }
        }

        #endregion Properties

        /// <summary>
        /// Only the static descriptors are used, so no instances are allowed.
        /// </summary>
        private Resources()
        {
        }

        /// <summary>
        /// Unlike the other dictionaries, this one resolves from Convert.Common.Presentation, so
        /// that assembly must be loadable at runtime.
        /// </summary>
        private static readonly Uri DefaultResourceDictionarySource = new Uri("/Convert.Common.Presentation;component/Resources/Resources.xaml", UriKind.RelativeOrAbsolute);
    }
}
