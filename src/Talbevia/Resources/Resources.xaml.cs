/*
 * Provides descriptors for two dialog styles in Resources.xaml; each property hands the inherited
 * GetResource a key string and a factory that builds a Style descriptor pointing at the shared
 * dictionary URI.
 */
using System;
using Calnolin.Presentation;

namespace Talbevia.Resources
{
    /// <summary>
    /// Descriptors for the dialog styles of Resources.xaml.
    /// </summary>
    public class Resources : ResourceStorage<Resources>
    {
        #region Properties

        public static ResourceDescriptor AboutDialogStyle
        {
            // The "AboutDialogStyle" literal is the resource key and must match the entry in
            // Resources.xaml.
            get { return GetResource(id => new ResourceDescriptor {ID = id, Description = "About dialog style", ResourceType = typeof(System.Windows.Style), ResourceDictionary = DefaultResourceDictionarySource}, "AboutDialogStyle"); }
        }

        public static ResourceDescriptor ConfigurationDialogStyle
        {
            // The same rule holds for the "ConfigurationDialogStyle" key.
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
        /// Both descriptors use this URI, so it must track where Resources.xaml sits inside the
        /// Talbevia assembly.
        /// </summary>
        private static readonly Uri DefaultResourceDictionarySource = new Uri("/Talbevia;component/Resources/Resources.xaml", UriKind.RelativeOrAbsolute);
    }
}
