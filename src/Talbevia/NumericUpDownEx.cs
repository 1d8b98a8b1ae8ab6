using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Calnolin.Extensions;
using Calnolin.Presentation.Controls;
using Calnolin.Presentation.Converters;
using Calnolin.Presentation.Resources;
using Telerik.Windows.Controls;

namespace Talbevia
{
    /// <summary>
    /// Represents a numeric up-down control whose value can be empty.
    /// </summary>
    public class NumericUpDownEx : BaseControl
    {
        /// <summary>
        /// Dependency property registration for the <see cref="P:Talbevia.NumericUpDownEx.NullText" /> property
        /// </summary>
        public static readonly DependencyProperty NullTextProperty;

        /// <summary>
        /// Dependency property registration for the <see cref="P:Talbevia.NumericUpDownEx.Value" /> property
        /// </summary>
        public static readonly DependencyProperty ValueProperty;

        /// <summary>
        /// Dependency property registration for the <see cref="P:Talbevia.NumericUpDownEx.LargeChange" /> property
        /// </summary>
        public static readonly DependencyProperty LargeChangeProperty;

        /// <summary>
        /// Dependency property registration for the <see cref="P:Talbevia.NumericUpDownEx.Maximum" /> property
        /// </summary>
        public static readonly DependencyProperty MaximumProperty;

        /// <summary>
        /// Dependency property registration for the <see cref="P:Talbevia.NumericUpDownEx.Minimum" /> property
        /// </summary>
        public static readonly DependencyProperty MinimumProperty;

        /// <summary>
        /// Dependency property registration for the <see cref="P:Talbevia.NumericUpDownEx.Nullable" /> property
        /// </summary>
        public static readonly DependencyProperty NullableProperty;

        /// <summary>
        /// Dependency property registration for the <see cref="P:Talbevia.NumericUpDownEx.NumberDecimalDigits" /> property
        /// </summary>
        public static readonly DependencyProperty NumberDecimalDigitsProperty;

        /// <summary>
        /// Dependency property registration for the <see cref="P:Talbevia.NumericUpDownEx.NumberFormatInfo" /> property
        /// </summary>
        public static readonly DependencyProperty NumberFormatInfoProperty;

        /// <summary>
        /// Dependency property registration for the <see cref="P:Talbevia.NumericUpDownEx.SmallChange" /> property
        /// </summary>
        public static readonly DependencyProperty SmallChangeProperty;

        /// <summary>
        /// Dependency property registration for the <see cref="P:Talbevia.NumericUpDownEx.ValueFormat" /> property
        /// </summary>
        public static readonly DependencyProperty ValueFormatProperty;

        /// <summary>
        /// Set in OnApplyTemplate. It stays null when the template has no CheckBox named
        /// PART_CheckBox.
        /// </summary>
        private CheckBox _checkBox;

        /// <summary>
        /// Initializes a new instance of the <see cref="NumericUpDownEx" /> class.
        /// </summary>
        public NumericUpDownEx()
        {
            // Set here for each instance rather than as a metadata default, because a
            // reference-type default would be one object shared by every control. The empty group
            // separator makes 1234.5 display as "1234.5" rather than "1,234.5". This is a local
            // value, so it takes precedence over any style setter for NumberFormatInfo.
            NumberFormatInfo = new NumberFormatInfo {NumberGroupSeparator = string.Empty};
        }

        /// <summary>
        /// Registers all properties once before any instance exists, then points the default style
        /// key at this type.
        /// </summary>
        static NumericUpDownEx()
        {
            NullTextProperty = DependencyProperty.Register("NullText", typeof (string), typeof (NumericUpDownEx));
            // Value is a nullable double with no default, so a new control starts empty (null)
            // rather than at zero.
            ValueProperty = DependencyProperty.Register("Value", typeof (double?), typeof (NumericUpDownEx), new FrameworkPropertyMetadata(OnValueChanged));
            // Defaults are LargeChange 10 and SmallChange 1. Both use double literals so their
            // types match the property types.
            LargeChangeProperty = DependencyProperty.Register("LargeChange", typeof (double), typeof (NumericUpDownEx), new UIPropertyMetadata(10D));
            // Maximum and Minimum are nullable and start as null.
            MaximumProperty = DependencyProperty.Register("Maximum", typeof (double?), typeof (NumericUpDownEx), new UIPropertyMetadata());
            MinimumProperty = DependencyProperty.Register("Minimum", typeof (double?), typeof (NumericUpDownEx), new UIPropertyMetadata());
            NullableProperty = DependencyProperty.Register("Nullable", typeof (bool), typeof (NumericUpDownEx), new FrameworkPropertyMetadata(false));
            // With no default given, NumberDecimalDigits starts at 0, the default for int.
            NumberDecimalDigitsProperty = DependencyProperty.Register("NumberDecimalDigits", typeof (int), typeof (NumericUpDownEx), new UIPropertyMetadata());
            // Left without a default because the instance constructor assigns a fresh
            // NumberFormatInfo to each control.
            NumberFormatInfoProperty = DependencyProperty.Register("NumberFormatInfo", typeof (NumberFormatInfo), typeof (NumericUpDownEx), new UIPropertyMetadata());
            SmallChangeProperty = DependencyProperty.Register("SmallChange", typeof (double), typeof (NumericUpDownEx), new UIPropertyMetadata(1D));
            ValueFormatProperty = DependencyProperty.Register("ValueFormat", typeof (ValueFormat), typeof (NumericUpDownEx), new UIPropertyMetadata(ValueFormat.Numeric));
            DefaultStyleKeyProperty.OverrideMetadata(typeof (NumericUpDownEx), new FrameworkPropertyMetadata(typeof (NumericUpDownEx)));
            Calnolin.Presentation.Resources.ResourceHelper.SetDefaultStyle(typeof (NumericUpDownEx), Resource.ControlStyle);
        }

        /// <summary>
        /// Gets or sets the value LargeChange.
        /// </summary>
        public double LargeChange
        {
            get { return (double) GetValue(LargeChangeProperty); }
            set { SetValue(LargeChangeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the value Maximum.
        /// </summary>
        public double? Maximum
        {
            get { return (double?) GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        /// <summary>
        /// Gets or sets the value Minimum.
        /// </summary>
        public double? Minimum
        {
            get { return (double?) GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        /// <summary>
        /// Gets or sets the value Nullable.
        /// </summary>
        public bool Nullable
        {
            get { return (bool) GetValue(NullableProperty); }
            set { SetValue(NullableProperty, value); }
        }

        /// <summary>
        /// Gets or sets the value NullText.
        /// </summary>
        public string NullText
        {
            get { return (string) GetValue(NullTextProperty); }
            set { SetValue(NullTextProperty, value); }
        }

        /// <summary>
        /// Gets or sets the value NumberDecimalDigits.
        /// </summary>
        public int NumberDecimalDigits
        {
            get { return (int) GetValue(NumberDecimalDigitsProperty); }
            set { SetValue(NumberDecimalDigitsProperty, value); }
        }

        /// <summary>
        /// Gets or sets the value NumberFormatInfo.
        /// </summary>
        public NumberFormatInfo NumberFormatInfo
        {
            get { return (NumberFormatInfo) GetValue(NumberFormatInfoProperty); }
            set { SetValue(NumberFormatInfoProperty, value); }
        }

        /// <summary>
        /// Gets or sets the value SmallChange.
        /// </summary>
        public double SmallChange
        {
            get { return (double) GetValue(SmallChangeProperty); }
            set { SetValue(SmallChangeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the value Value.
        /// </summary>
        public double? Value
        {
            get { return (double?) GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Gets or sets the value ValueFormat.
        /// </summary>
        public ValueFormat ValueFormat
        {
            get { return (ValueFormat) GetValue(ValueFormatProperty); }
            set { SetValue(ValueFormatProperty, value); }
        }

        /// <summary>
        /// Runs each time a template is applied, so the binding always targets the current
        /// template's check box, not one from an earlier template.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The as-cast yields null when the part is missing or is not a CheckBox. In that case
            // no binding is made and the control still works without it.
            _checkBox = GetTemplateChild("PART_CheckBox") as CheckBox;

            if (_checkBox != null)
            {
                // Ties the check box two-way to Value. It is checked whenever Value is non-null.
                // Unchecking sets Value to null, and checking sets Value to the double default.
                // For example, Value 5 is unchecked and becomes null; checking again gives the
                // default, not 5.
                _checkBox.SetBinding(
                    ToggleButton.IsCheckedProperty,
                    new Binding
                    {
                        Source = this,
                        Path = new PropertyPath(ValueProperty),
                        Mode = BindingMode.TwoWay,
                        Converter = new DelegateValueConverter(OnConvertToCheckBoxChecked, OnConvertFromCheckBoxChecked)
                    });
            }
        }

        /// <summary>
        /// Anything other than true, including false or the null of a three-state box, clears Value
        /// to null.
        /// </summary>
        private static object OnConvertFromCheckBoxChecked(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!Equals(value, true))
                return null;

            // A fresh check always starts from the default for double rather than restoring any
            // earlier number.
            return typeof (double).GetSystemDefaultValue();
        }


        /// <summary>
        /// Checked exactly when Value holds a number.
        /// </summary>
        private static object OnConvertToCheckBoxChecked(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value != null);
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        #region Nested type: Resource

        /// <summary>
        /// Represents the <see cref="NumericUpDownEx" /> resource storage.
        /// </summary>
        public class Resource : Calnolin.Presentation.ResourceStorage<Resource>
        {
            #region Properties

            /// <summary>
            /// Gets the default 'ControlStyle' resource. This is the default <see cref="NumericUpDownEx" /> style.
            /// </summary>
            /// <returns>
            /// Resource: NumericUpDownEx style
            /// Key: ControlStyle
            /// ResourceDictionary source: /Talbevia;component/Controls/NumericUpDownEx.xaml
            /// </returns>
            public static Calnolin.Presentation.ResourceDescriptor ControlStyle
            {
                // The "ControlStyle" literal is the resource key and must match the entry in
                // NumericUpDownEx.xaml.
                get { return GetResource(id => new Calnolin.Presentation.ResourceDescriptor {ID = id, Description = "Default NumericUpDownEx style", ResourceType = typeof (Style), ResourceDictionary = DefaultResourceDictionarySource}, "ControlStyle"); }
            }

            /// <summary>
            /// Gets the default 'ControlTemplate' resource.
            /// </summary>
            /// <returns>
            /// Resource: NumericUpDownEx control template
            /// Key: ControlTemplate
            /// ResourceDictionary source: /Talbevia;component/Controls/NumericUpDownEx.xaml
            /// </returns>
            public static Calnolin.Presentation.ResourceDescriptor ControlTemplate
            {
                get { return GetResource(id => new Calnolin.Presentation.ResourceDescriptor {ID = id, Description = "Default NumericUpDownEx control template", ResourceType = typeof (ControlTemplate), ResourceDictionary = DefaultResourceDictionarySource}, "ControlTemplate"); }
            }

            #endregion Properties

            /// <summary>
            /// Only the static descriptors are used, so no instances are allowed.
            /// </summary>
            private Resource()
            {
            }

            /// <summary>
            /// Must track the location of NumericUpDownEx.xaml inside the Talbevia assembly.
            /// </summary>
            private static readonly Uri DefaultResourceDictionarySource = new Uri("/Talbevia;component/Controls/NumericUpDownEx.xaml", UriKind.RelativeOrAbsolute);
        }

        #endregion Nested type: Resource
    }
}
