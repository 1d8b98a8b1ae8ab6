/*
 * Trigger action that shows a confirmation dialog owned by the window hosting the associated
 * element, then invokes the request's callback. Requests whose context is not an IConfirmation are
 * dropped without calling back.
 */
using System.Windows;
using System.Windows.Interactivity;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;

namespace Talbevia
{
    public class PopupConfirmationActionEx : TriggerAction<FrameworkElement>
    {
        protected override void Invoke(object parameter)
        {
            var args = parameter as InteractionRequestedEventArgs;

            if (!(args?.Context is IConfirmation context))
            {
                return;
            }

            Resources.Dialogs.Confirm(context, Window.GetWindow(AssociatedObject));

            args.Callback?.Invoke();
        }
    }
}
