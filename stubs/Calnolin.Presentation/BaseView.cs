// Stand-in for the application framework's WPF part (Calnolin.Presentation): the base of the views; the
// notifications and confirmations that its view model (DataContext) raises are shown by the application's
// trigger actions (InteractionManager).
using System.Windows;
using System.Windows.Controls;
using Calnolin.Presentation.Common;
using Calnolin.Presentation.Prism.TriggerActions.Extensions;

namespace Calnolin.Presentation
{
    public class BaseView : UserControl
    {
        public BaseView()
        {
            var notificationTrigger = this.AttachInteractionTrigger(InteractionManager.NotificationTrigger);
            var confirmationTrigger = this.AttachInteractionTrigger(InteractionManager.ConfirmationTrigger);

            DataContextChanged += (sender, args) =>
            {
                notificationTrigger.SourceObject = (args.NewValue as INotificationRequestProvider)?.NotificationRequest;
                confirmationTrigger.SourceObject = (args.NewValue as IConfirmationRequestProvider)?.ConfirmationRequest;
            };
        }
    }
}
