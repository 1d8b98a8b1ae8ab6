// Stand-in for the application framework's WPF part (Calnolin.Presentation.Controls): the base of the templated
// controls; the notifications that a control raises are shown by the application's notification action.
using System.Windows.Controls;
using Calnolin.Presentation.Common;
using Calnolin.Presentation.Prism.TriggerActions.Extensions;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;

namespace Calnolin.Presentation.Controls
{
    public class BaseControl : Control, INotificationRequestProvider
    {
        public BaseControl()
        {
            NotificationRequest = new InteractionRequest<Notification>();
            this.AttachInteractionTrigger(InteractionManager.NotificationTrigger).SourceObject = NotificationRequest;
        }

        public InteractionRequest<Notification> NotificationRequest { get; }
    }
}
