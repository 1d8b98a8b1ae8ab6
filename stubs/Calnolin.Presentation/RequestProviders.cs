// Stand-in for the application framework's WPF part (Calnolin.Presentation): what a view model or control offers
// to raise notifications and confirmations; the view or window that shows it lets the user see them.
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;

namespace Calnolin.Presentation
{
    public interface INotificationRequestProvider
    {
        InteractionRequest<Notification> NotificationRequest { get; }
    }

    public interface IConfirmationRequestProvider
    {
        InteractionRequest<Confirmation> ConfirmationRequest { get; }
    }
}
