/*
 * Trigger action that shows an interaction request's content in a modal PopupWindow and reports
 * the outcome. Invoke checks the request, and RaiseDialog wraps the content in a ContentControl,
 * applies the configured template and blocks on ShowDialog. RaiseDialog then returns DialogResult,
 * which Invoke writes into an IConfirmation context before calling back. Style, Template and
 * TemplateSelector are dependency properties, so they can be set from XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;

namespace Talbevia
{
    public class PopupModalDialogAction : TriggerAction<FrameworkElement>
    {
        public static readonly DependencyProperty StyleProperty = DependencyProperty.Register("Style", 
            typeof(Style), 
            typeof(PopupModalDialogAction), 
            new UIPropertyMetadata());

        public static readonly DependencyProperty TemplateProperty = DependencyProperty.Register("Template", 
            typeof(DataTemplate), 
            typeof(PopupModalDialogAction), 
            new UIPropertyMetadata());

        public static readonly DependencyProperty TemplateSelectorProperty = DependencyProperty.Register("TemplateSelector", typeof(DataTemplateSelector), typeof(PopupModalDialogAction), new FrameworkPropertyMetadata());

        public Style Style
        {
            get { return (Style)GetValue(StyleProperty); }
            set { SetValue(StyleProperty, value); }
        }

        public DataTemplate Template
        {
            get { return (DataTemplate)GetValue(TemplateProperty); }
            set { SetValue(TemplateProperty, value); }
        }

        public DataTemplateSelector TemplateSelector 
        {
            get { return (DataTemplateSelector)GetValue(TemplateSelectorProperty); }
            set { SetValue(TemplateSelectorProperty, value); }
        }

        protected override void Invoke(object parameter)
        {
            var args = parameter as InteractionRequestedEventArgs;
            // Without a context nothing is shown, and the callback is not invoked either.
            if (args?.Context == null)
            {
                return;
            }

            var result = RaiseDialog(args);

            var confirmation = args.Context as IConfirmation;
            if (confirmation != null)
            {
                // A null DialogResult, as when the window is closed without setting one, counts as
                // not confirmed, the same as false.
                confirmation.Confirmed = result == true;
            }

            args.Callback?.Invoke();
        }

        private bool? RaiseDialog(InteractionRequestedEventArgs requestedEventArgs)
        {
            var contentControl = new ContentControl { Content = requestedEventArgs.Context.Content };

            // A selector wins over a fixed template when both are set. With neither, the
            // ContentControl falls back to its default content presentation.
            if (TemplateSelector != null)
            {
                contentControl.ContentTemplateSelector = TemplateSelector;
            }
            else if (Template != null)
            {
                contentControl.ContentTemplate = Template;
            }

            Window dialog = new PopupWindow
                {
                    Style = Style,
                    Owner = Window.GetWindow(AssociatedObject),
                    
                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    
                    Title = requestedEventArgs.Context.Title,

                    PopupContent = contentControl
                };

            // ShowDialog blocks until the window closes, so the callback in Invoke runs only after
            // the user has answered.
            dialog.ShowDialog();

            return dialog.DialogResult;
        }
    }
}
