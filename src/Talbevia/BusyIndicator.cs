using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Calnolin.Presentation;
using Calnolin.Presentation.Resources;

namespace Talbevia {

    /// <summary>
    /// Busy indicator is an overlay that appears when the content is busy.
    /// </summary>
    public class BusyIndicator : ContentControl
    {
        
        /// <summary>
        /// Template for the content shown on the busy overlay; no default is registered, so it
        /// stays null until a style or caller sets it.
        /// </summary>
        public static readonly DependencyProperty BusyContentTemplateProperty =
            DependencyProperty.Register("BusyContentTemplate", typeof (DataTemplate), typeof (BusyIndicator));

        /// <summary>
        /// Typed as SolidColorBrush rather than Brush, so gradient or image brushes cannot be
        /// assigned to the overlay background.
        /// </summary>
        public static readonly DependencyProperty BusyPanelBackgroundProperty =
            DependencyProperty.Register("BusyPanelBackground", typeof (SolidColorBrush), typeof (BusyIndicator));

        /// <summary>
        /// No metadata is given, so the initial value is the default of BusyState until a binding
        /// or caller sets it.
        /// </summary>
        public static readonly DependencyProperty BusyStateProperty =
            DependencyProperty.Register("BusyState", typeof (BusyState), typeof (BusyIndicator));

        /// <summary>
        /// Defaults to true, so progress is shown unless a caller turns it off explicitly.
        /// </summary>
        public static readonly DependencyProperty DisplayProgressProperty =
            DependencyProperty.Register("DisplayProgress", typeof (bool), typeof (BusyIndicator),
                                        new UIPropertyMetadata(true));

        public static readonly DependencyProperty ProgressBarStyleProperty =
            DependencyProperty.Register("ProgressBarStyle", typeof (Style), typeof (BusyIndicator));

        /// <summary>
        /// Both steps must run before the first instance is built: the key override points WPF at a
        /// style keyed by this type, and the helper registers that style from the resource
        /// descriptor below.
        /// </summary>
        static BusyIndicator()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof (BusyIndicator),
                                                     new FrameworkPropertyMetadata(typeof (BusyIndicator)));
            // Links the default style to the ControlStyle entry in BusyIndicator.xaml; renaming
            // that key or moving the dictionary breaks this lookup.
            ResourceHelper.SetDefaultStyle(typeof (BusyIndicator), Resource.ControlStyle);
        }

        /// <summary>
        /// Gets or sets the busy content template.
        /// </summary>
        /// <value>
        /// The busy content template.
        /// </value>
        public DataTemplate BusyContentTemplate
        {
            get { return (DataTemplate) GetValue(BusyContentTemplateProperty); }
            set { SetValue(BusyContentTemplateProperty, value); }
        }

        /// <summary>
        /// Gets or sets the busy panel background.
        /// </summary>
        /// <value>
        /// The busy panel background.
        /// </value>
        public SolidColorBrush BusyPanelBackground
        {
            get { return (SolidColorBrush) GetValue(BusyPanelBackgroundProperty); }
            set { SetValue(BusyPanelBackgroundProperty, value); }
        }

        /// <summary>
        /// Gets or sets the busy (state) that should be shown.
        /// </summary>
        /// <value>
        /// The busy state.
        /// </value>
        public BusyState BusyState
        {
            get { return (BusyState) GetValue(BusyStateProperty); }
            set { SetValue(BusyStateProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the progress should be displayed.
        /// </summary>
        public bool DisplayProgress
        {
            get { return (bool) GetValue(DisplayProgressProperty); }
            set { SetValue(DisplayProgressProperty, value); }
        }

        /// <summary>
        /// Gets or sets the style of the progress bar.
        /// </summary>
        public Style ProgressBarStyle
        {
            get { return (Style) GetValue(ProgressBarStyleProperty); }
            set { SetValue(ProgressBarStyleProperty, value); }
        }

        /// <summary>
        /// Resources that are exposed by <see cref="BusyIndicator"/>.
        /// </summary>
        public class Resource : ResourceStorage<Resource>
        {
            /// <summary>
            /// Pack URI into this assembly; it must match the assembly name and the XAML path, or
            /// every resource below fails to load.
            /// </summary>
            private static readonly System.Uri DefaultResourceDictionarySource =
                new System.Uri("/Talbevia;component/Controls/BusyIndicator.xaml", System.UriKind.RelativeOrAbsolute);

            /// <summary>
            /// Private so callers reach resources only through the static descriptors.
            /// </summary>
            private Resource() {}

            /// <summary>
            /// Control style for <see cref="BusyIndicator"/> control.
            /// </summary>
            public static ResourceDescriptor ControlStyle
            {
                get
                {
                    // The string passed last becomes the descriptor ID through the factory, so it
                    // must match the resource key used in the XAML dictionary.
                    return GetResource(
                        id =>
                        new ResourceDescriptor
                        {
                            ID                 = id ,
                            Description        = "Default BusyIndicator style" ,
                            ResourceType       = typeof ( Style ) ,
                            ResourceDictionary = DefaultResourceDictionarySource ,
                        } , "ControlStyle" );
                }
            }

            /// <summary>
            /// Default control template for <see cref="BusyIndicator"/> control.
            /// </summary>
            public static ResourceDescriptor ControlTemplate
            {
                get
                {
                    // Uses the same dictionary as ControlStyle and differs only in key and
                    // resource type.
                    return GetResource(
                        id =>
                        new ResourceDescriptor
                        {
                            ID                 = id ,
                            Description        = "Default BusyIndicator control template" ,
                            ResourceType       = typeof ( ControlTemplate ) ,
                            ResourceDictionary = DefaultResourceDictionarySource ,
                        } , "ControlTemplate" );
                }
            }
        }
    }
}
