using System;
using System.Windows;
using System.Windows.Controls;

namespace Talbevia
{
    /// <summary>
    /// Represents a content control that shows a label next to its content.
    /// </summary>
    public class LabelBox : ContentControl
    {
        /// <summary>
        /// Dependency property registration for the <see cref="P:LabelBox.Label" /> property
        /// </summary>
        public static readonly DependencyProperty LabelProperty;

        /// <summary>
        /// Dependency property registration for the <see cref="P:LabelBox.MinContentHeight" /> property
        /// </summary>
        public static readonly DependencyProperty MinContentHeightProperty;

        /// <summary>
        /// Dependency property registration for the <see cref="P:LabelBox.MinContentWidth" /> property
        /// </summary>
        public static readonly DependencyProperty MinContentWidthProperty;

        /// <summary>
        /// Runs once before the first LabelBox is created, so every property is registered before
        /// any instance reads or writes it.
        /// </summary>
        static LabelBox()
        {
            LabelProperty = DependencyProperty.Register("Label", typeof (string), typeof (LabelBox), new UIPropertyMetadata());
            // Both minimums default to 0D, so an unset value imposes no minimum. The literal must
            // be a double: an int 0 would not match the double property type, and registration
            // would throw.
            MinContentHeightProperty = DependencyProperty.Register("MinContentHeight", typeof (double), typeof (LabelBox), new FrameworkPropertyMetadata(0D));
            MinContentWidthProperty = DependencyProperty.Register("MinContentWidth", typeof (double), typeof (LabelBox), new FrameworkPropertyMetadata(0D));
            // Points the default style key at LabelBox itself, so WPF looks up the LabelBox style
            // instead of the ContentControl one.
            DefaultStyleKeyProperty.OverrideMetadata(typeof (LabelBox), new FrameworkPropertyMetadata(typeof (LabelBox)));
            Calnolin.Presentation.Resources.ResourceHelper.SetDefaultStyle(typeof (LabelBox), Resource.ControlStyle);
        }

        /// <summary>
        /// Gets or sets the label text.
        /// </summary>
        public string Label
        {
            get { return (string) GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }

        /// <summary>
        /// Gets or sets the minimum height of the content.
        /// </summary>
        public double MinContentHeight
        {
            get { return (double) GetValue(MinContentHeightProperty); }
            set { SetValue(MinContentHeightProperty, value); }
        }

        /// <summary>
        /// Gets or sets the minimum width of the content.
        /// </summary>
        public double MinContentWidth
        {
            get { return (double) GetValue(MinContentWidthProperty); }
            set { SetValue(MinContentWidthProperty, value); }
        }

        #region Nested type: Resource

        /// <summary>
        /// Represents the <see cref="LabelBox" /> resource storage.
        /// </summary>
        public class Resource : Calnolin.Presentation.ResourceStorage<Resource>
        {
            #region Properties

            /// <summary>
            /// Gets the default 'ControlStyle' resource. This is the default <see cref="LabelBox" /> style.
            /// </summary>
            /// <returns>
            /// Resource: LabelBox style
            /// Key: ControlStyle
            /// ResourceDictionary source: /Talbevia;component/Controls/LabelBox.xaml
            /// </returns>
            public static Calnolin.Presentation.ResourceDescriptor ControlStyle
            {
                // The id passed back to the lambda is the "ControlStyle" literal, so that string
                // is the only place this key is spelled. It has to match the entry in
                // LabelBox.xaml.
                get { return GetResource(id => new Calnolin.Presentation.ResourceDescriptor {ID = id, Description = "Default LabelBox style", ResourceType = typeof (Style), ResourceDictionary = DefaultResourceDictionarySource}, "ControlStyle"); }
            }

            /// <summary>
            /// Gets the default 'ControlTemplate' resource.
            /// </summary>
            /// <returns>
            /// Resource: LabelBox control template
            /// Key: ControlTemplate
            /// ResourceDictionary source: /Talbevia;component/Controls/LabelBox.xaml
            /// </returns>
            public static Calnolin.Presentation.ResourceDescriptor ControlTemplate
            {
                get { return GetResource(id => new Calnolin.Presentation.ResourceDescriptor {ID = id, Description = "Default LabelBox control template", ResourceType = typeof (ControlTemplate), ResourceDictionary = DefaultResourceDictionarySource}, "ControlTemplate"); }
            }

            #endregion Properties

            /// <summary>
            /// Only the static descriptors are used, so the constructor is private to prevent
            /// instances.
            /// </summary>
            private Resource()
            {
            }

            /// <summary>
            /// A relative pack-style path into the Talbevia assembly. If LabelBox.xaml is moved or
            /// renamed, this path must change with it or lookups of both descriptors fail.
            /// </summary>
            private static readonly Uri DefaultResourceDictionarySource = new Uri("/Talbevia;component/Controls/LabelBox.xaml", UriKind.RelativeOrAbsolute);
        }

        #endregion Nested type: Resource
    }
}
