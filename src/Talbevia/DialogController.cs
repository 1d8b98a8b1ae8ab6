/*
 * Declares a WPF user control that exposes, as dependency properties, a command, a visibility and
 * an enabled flag for each of three actions named cancel, confirm and discard, plus a parameter
 * for the cancel command. The class has no event handling of its own: each property only wraps
 * GetValue and SetValue, so its values come from bindings, styles or direct assignment. The static
 * constructor links the control to its default style key and then registers a default style that
 * the nested Resource class describes. That nested class points both its style and its control
 * template descriptors at one XAML dictionary inside the Talbevia assembly.
 */
using Calnolin.Presentation;
using Calnolin.Presentation.Resources;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Talbevia
{
    public class DialogController : UserControl
    {
        #region (CancelButtonVisibility)

        /// <summary>
        /// Defaults to Visible, so the cancel button is shown unless a caller sets Collapsed or
        /// Hidden; the confirm and discard visibility properties use the same default.
        /// </summary>
        public static readonly DependencyProperty CancelButtonVisibilityProperty = DependencyProperty.Register("CancelButtonVisibility", typeof(Visibility), typeof(DialogController), new UIPropertyMetadata(Visibility.Visible));

        public Visibility CancelButtonVisibility
        {
            // The cast cannot fail on a stored value, because the property is registered with type
            // Visibility and the dependency system rejects values of any other type.
            get => (Visibility)GetValue(CancelButtonVisibilityProperty);
            set => SetValue(CancelButtonVisibilityProperty, value);
        }

        #endregion

        #region (CancelCommand)

        /// <summary>
        /// No metadata is passed, so the default is null until a command is bound or assigned; the
        /// confirm and discard commands are registered the same way.
        /// </summary>
        public static readonly DependencyProperty CancelCommandProperty = DependencyProperty.Register("CancelCommand", typeof(ICommand), typeof(DialogController));

        public ICommand CancelCommand
        {
            get => (ICommand)GetValue(CancelCommandProperty);
            set => SetValue(CancelCommandProperty, value);
        }

        #endregion

        #region (CancelCommandParameter)

        /// <summary>
        /// Of the three commands, only the cancel command has a matching parameter property, typed
        /// object so that any value can be passed with it.
        /// </summary>
        public static readonly DependencyProperty CancelCommandParameterProperty = DependencyProperty.Register("CancelCommandParameter", typeof(object), typeof(DialogController));

        public object CancelCommandParameter
        {
            // No cast is needed here because the property is registered as object.
            get => GetValue(CancelCommandParameterProperty);
            set => SetValue(CancelCommandParameterProperty, value);
        }

        #endregion

        #region (ConfirmButtonVisibility)

        public static readonly DependencyProperty ConfirmButtonVisibilityProperty = DependencyProperty.Register("ConfirmButtonVisibility", typeof(Visibility), typeof(DialogController), new UIPropertyMetadata(Visibility.Visible));

        public Visibility ConfirmButtonVisibility
        {
            get => (Visibility)GetValue(ConfirmButtonVisibilityProperty);
            set => SetValue(ConfirmButtonVisibilityProperty, value);
        }

        #endregion

        #region (ConfirmCommand)

        public static readonly DependencyProperty ConfirmCommandProperty = DependencyProperty.Register("ConfirmCommand", typeof(ICommand), typeof(DialogController));

        public ICommand ConfirmCommand
        {
            get => (ICommand)GetValue(ConfirmCommandProperty);
            set => SetValue(ConfirmCommandProperty, value);
        }

        #endregion

        #region (DiscardButtonVisibility)

        public static readonly DependencyProperty DiscardButtonVisibilityProperty = DependencyProperty.Register("DiscardButtonVisibility", typeof(Visibility), typeof(DialogController), new UIPropertyMetadata(Visibility.Visible));

        public Visibility DiscardButtonVisibility
        {
            get => (Visibility)GetValue(DiscardButtonVisibilityProperty);
            set => SetValue(DiscardButtonVisibilityProperty, value);
        }

        #endregion

        #region (DiscardCommand)

        public static readonly DependencyProperty DiscardCommandProperty = DependencyProperty.Register("DiscardCommand", typeof(ICommand), typeof(DialogController));

        public ICommand DiscardCommand
        {
            get => (ICommand)GetValue(DiscardCommandProperty);
            set => SetValue(DiscardCommandProperty, value);
        }

        #endregion

        #region (IsCancelButtonEnabled)

        /// <summary>
        /// Defaults to true, so the button is enabled unless a caller sets false; the confirm and
        /// discard enabled flags use the same default.
        /// </summary>
        public static readonly DependencyProperty IsCancelButtonEnabledProperty = DependencyProperty.Register("IsCancelButtonEnabled", typeof(bool), typeof(DialogController), new UIPropertyMetadata(true));

        public bool IsCancelButtonEnabled
        {
            get => (bool)GetValue(IsCancelButtonEnabledProperty);
            set => SetValue(IsCancelButtonEnabledProperty, value);
        }

        #endregion

        #region (IsConfirmButtonEnabled)

        public static readonly DependencyProperty IsConfirmButtonEnabledProperty = DependencyProperty.Register("IsConfirmButtonEnabled", typeof(bool), typeof(DialogController), new UIPropertyMetadata(true));

        public bool IsConfirmButtonEnabled
        {
            get => (bool)GetValue(IsConfirmButtonEnabledProperty);
            set => SetValue(IsConfirmButtonEnabledProperty, value);
        }

        #endregion

        #region (IsDiscardButtonEnabled)

        public static readonly DependencyProperty IsDiscardButtonEnabledProperty = DependencyProperty.Register("IsDiscardButtonEnabled", typeof(bool), typeof(DialogController), new UIPropertyMetadata(true));

        public bool IsDiscardButtonEnabled
        {
            get => (bool)GetValue(IsDiscardButtonEnabledProperty);
            set => SetValue(IsDiscardButtonEnabledProperty, value);
        }

        #endregion

        /// <summary>
        /// A static constructor runs once, before the first instance is created or any static
        /// member is used, so both style registrations are in place before any DialogController is
        /// displayed.
        /// </summary>
        static DialogController()
        {
            // Overriding DefaultStyleKey with the control's own type makes WPF look up a style
            // keyed by DialogController instead of the one inherited from UserControl.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DialogController), new FrameworkPropertyMetadata(typeof(DialogController)));

            // This uses the ControlStyle descriptor defined below, so the Resource class must be
            // able to build that descriptor at this point.
            ResourceHelper.SetDefaultStyle(typeof(DialogController), Resource.ControlStyle);
        }

        /// <summary>
        /// Defines the references of the resources defined by the component.
        /// </summary>
        public class Resource : ResourceStorage<Resource>
        {
            /// <summary>
            /// The private constructor blocks creating instances outside this class; the resources
            /// are reached only through static members.
            /// </summary>
            private Resource()
            {
            }

            /// <summary>
            /// Defines the reference of the default style resource.
            /// </summary>
            public static ResourceDescriptor ControlStyle => GetResource(id => new ResourceDescriptor
            {
                ID = id,
                Description = "Default DialogController style",
                ResourceType = typeof(Style),
                ResourceDictionary = DefaultResourceDictionarySource
            });

            /// <summary>
            /// Defines the reference of the default control template resource.
            /// </summary>
            public static ResourceDescriptor ControlTemplate => GetResource(id => new ResourceDescriptor
            {
                ID = id,
                Description = "Default DialogController control template",
                ResourceType = typeof(ControlTemplate),
                ResourceDictionary = DefaultResourceDictionarySource
            });

            /// <summary>
            /// Static field initializers run before any static member of Resource is first used, so
            /// this Uri is already set when ControlStyle or ControlTemplate builds its descriptor,
            /// even though it is declared after them.
            /// </summary>
            private static readonly Uri DefaultResourceDictionarySource = new Uri("/Talbevia;component/Controls/DialogController.xaml", UriKind.RelativeOrAbsolute);
        }
    }
}
