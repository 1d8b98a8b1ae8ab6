/*
 * Trigger action that shows the request's context as an alert owned by the window hosting the
 * associated element, then invokes the callback. A missing context skips both.
 */
using System.Windows;
using System.Windows.Interactivity;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;

namespace Talbevia
{
    public class PopupNotificationActionEx : TriggerAction<FrameworkElement>
    {
        protected override void Invoke(object parameter)
        {
            var args = parameter as InteractionRequestedEventArgs;
            if (args?.Context == null)
            {
                return;
            }

            Resources.Dialogs.Alert(args.Context, Window.GetWindow(AssociatedObject));

            args.Callback?.Invoke();
        }
    }
}
