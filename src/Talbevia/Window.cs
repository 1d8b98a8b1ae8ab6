using System.Windows;
using System.Windows.Interactivity;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Calnolin.Presentation;
using Calnolin.Presentation.Common;
using Calnolin.Presentation.Prism.TriggerActions.Extensions;
using Microsoft.Practices.Prism.Interactivity;

namespace Talbevia
{
    /// <summary>
    /// Represents a base window.
    /// </summary>
    public class Window : System.Windows.Window
    {
        /// <summary>
        /// The style is applied through a resource reference keyed by this type. Windows derived
        /// from it therefore pick up the shared style and follow later changes to the dictionary.
        /// </summary>
        public Window()
        {
            this.SetResourceReference(StyleProperty, typeof(Window));

            NotificationRequest = new InteractionRequest<Notification>();
            // Forwards requests raised by the view model to this window's own request. It calls
            // the view model back once the interaction closes.
            NotificationRequestHandler = new InteractionRequestHandler(args => NotificationRequest.Raise((Notification) args.Context, context => args.Callback()));

            ConfirmationRequest = new InteractionRequest<Confirmation>();
            ConfirmationRequestHandler = new InteractionRequestHandler(args => ConfirmationRequest.Raise((Confirmation) args.Context, context => args.Callback()));

            // These triggers display whatever the two requests raise, so without them nothing
            // would appear.
            this.AttachInteractionTrigger(InteractionManager.ConfirmationTrigger).SourceObject = ConfirmationRequest;
            this.AttachInteractionTrigger(InteractionManager.NotificationTrigger).SourceObject = NotificationRequest; 

            DataContextChanged += OnDataContextChanged;
        }

#region Accessors

        /// <summary>
        /// Gets <see cref="InteractionRequest{TNotification}"/> of <see cref="Confirmation"/> type.
        /// </summary>
        public InteractionRequest<Confirmation> ConfirmationRequest { get; }

        protected InteractionRequestHandler ConfirmationRequestHandler { get; }

        /// <summary>
        /// Gets <see cref="InteractionRequest{TNotification}"/> of <see cref="Notification"/> type.
        /// </summary>
        public InteractionRequest<Notification> NotificationRequest { get; }

        #endregion

        protected InteractionRequestHandler NotificationRequestHandler { get; }

        #region Event handling

        /// <summary>
        /// The old view model is detached first, so a replaced context can no longer raise dialogs
        /// on this window. A context that does not implement a provider interface yields null here.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            NotificationRequestHandler.Unsubscribe((e.OldValue as INotificationRequestProvider)?.NotificationRequest);
            ConfirmationRequestHandler.Unsubscribe((e.OldValue as IConfirmationRequestProvider)?.ConfirmationRequest);

            NotificationRequestHandler.Subscribe((e.NewValue as INotificationRequestProvider)?.NotificationRequest);
            ConfirmationRequestHandler.Subscribe((e.NewValue as IConfirmationRequestProvider)?.ConfirmationRequest);
        }

        #endregion

        /// <summary>
        /// Order matters: the window must be visible and restored before Activate can give it
        /// focus.
        /// </summary>
        public void BringToFront()
        {
            //if the form was previously hidden, need to normalize it
            if (!IsVisible)
            {
                Show();
            }

            //if the form is in the background, bring it to the front
            if (WindowState == WindowState.Minimized)
            {
                WindowState = WindowState.Normal;
            }

            //pop the form on top of any already open to get focus
            Activate();

            //make the form topmost so it appears on top but not always on top
            Topmost = true;

            //turn back off top most
            Topmost = false;

            //also, bring into focus
            Focus();
        }
    }
}
