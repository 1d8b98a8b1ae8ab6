/*
 * A WPF control that edits a ConnectionVideoSettings object for a given PipelineType. The static
 * constructor registers both dependency properties without change callbacks. It then points the
 * default style at the XAML dictionary described by the nested Resource class. All editing
 * behaviour therefore comes from that style and its template, and the class only carries the two
 * bound values.
 */
using System.Windows;
using Talbevia.Contracts;
using Talbevia.Infrastructure.Settings;
using Calnolin.Presentation;
using Calnolin.Presentation.Controls;
using Calnolin.Presentation.Resources;

namespace Talbevia
{
    /// <summary>
    /// Both properties are plain storage, so the template decides how PipelineType changes the
    /// fields that are shown.
    /// </summary>
    public class VideoSettingsEditor : BaseControl
    {
        /// <summary>
        /// Registered with empty UIPropertyMetadata: no explicit default and no callback.
        /// </summary>
        public static readonly DependencyProperty PipelineTypeProperty;
        /// <summary>
        /// No default value is given, so Settings is null until it is bound or set.
        /// </summary>
        public static readonly DependencyProperty SettingsProperty;

        static VideoSettingsEditor()
        {
            PipelineTypeProperty = DependencyProperty.Register("PipelineType", typeof(PipelineType),
                typeof(VideoSettingsEditor), new UIPropertyMetadata());
            SettingsProperty = DependencyProperty.Register("Settings", typeof(ConnectionVideoSettings),
                typeof(VideoSettingsEditor),
                new UIPropertyMetadata());

            // Makes WPF look up the style keyed by this type rather than the base control's style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(VideoSettingsEditor),
                new FrameworkPropertyMetadata(typeof(VideoSettingsEditor)));
            // Ties that type key to the ControlStyle descriptor, which loads from the dictionary
            // below.
            ResourceHelper.SetDefaultStyle(typeof(VideoSettingsEditor), Resource.ControlStyle);
        }
#pragma warning disable CA2243

        /// <summary>
        /// Holds descriptors for the default style and template, both loaded from one dictionary.
        /// </summary>
        public class Resource : ResourceStorage<Resource>
        {
            /// <summary>
            /// Relative to the Talbevia assembly, so moving the XAML file means changing this path.
            /// </summary>
            private static readonly System.Uri DefaultResourceDictionarySource =
                new System.Uri("/Talbevia;component/Controls/VideoSettingsEditor.xaml", System.UriKind.RelativeOrAbsolute);

            /// <summary>
            /// Default VideoSettingsEditor style
            /// </summary>
            public static ResourceDescriptor ControlStyle =>
                GetResource(id =>
                    new ResourceDescriptor
                    {
                        ID = id,
                        Description = "Default VideoSettingsEditor style",
                        ResourceType = typeof(Style),
                        ResourceDictionary = DefaultResourceDictionarySource
                    });

            /// <summary>
            /// Default VideoSettingsEditor control template
            /// </summary>
            public static ResourceDescriptor ControlTemplate =>
                GetResource(id =>
                    new ResourceDescriptor
                    {
                        ID = id,
                        Description = "Default VideoSettingsEditor control template",
                        ResourceType = typeof(System.Windows.Controls.ControlTemplate),
                        ResourceDictionary = DefaultResourceDictionarySource
                    });

            /// <summary>
            /// The private constructor limits the class to its static members.
            /// </summary>
            private Resource()
            {
            }
        }
#pragma warning restore CA2243

        #region Accessors

        /// <summary>
        /// The cast would throw if something other than a PipelineType were stored, but
        /// registration restricts the stored type.
        /// </summary>
        public PipelineType PipelineType
        {
            get => (PipelineType) GetValue(PipelineTypeProperty);
            set => SetValue(PipelineTypeProperty, value);
        }

        /// <summary>
        /// The editor writes into the object it is given, so callers share that instance with the
        /// control.
        /// </summary>
        public ConnectionVideoSettings Settings
        {
            get => (ConnectionVideoSettings) GetValue(SettingsProperty);
            set => SetValue(SettingsProperty, value);
        }

        #endregion
    }
}
