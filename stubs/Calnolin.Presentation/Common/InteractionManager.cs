// Stand-in for the application framework's WPF part (Calnolin.Presentation.Common): the application chooses the
// trigger actions that show notifications and confirmations; each view, control and window gets its own pair.
using System;
using System.Windows.Interactivity;

namespace Calnolin.Presentation.Common
{
    public static class InteractionManager
    {
        private static Func<TriggerAction> _confirmationTriggerFactory;
        private static Func<TriggerAction> _notificationTriggerFactory;

        /// <summary>
        /// A new action from the confirmation factory (null while none is set).
        /// </summary>
        public static TriggerAction ConfirmationTrigger => _confirmationTriggerFactory?.Invoke();

        /// <summary>
        /// A new action from the notification factory (null while none is set).
        /// </summary>
        public static TriggerAction NotificationTrigger => _notificationTriggerFactory?.Invoke();

        public static void SetConfirmationTriggerFactory(Func<TriggerAction> factory)
        {
            _confirmationTriggerFactory = factory;
        }

        public static void SetNotificationTriggerFactory(Func<TriggerAction> factory)
        {
            _notificationTriggerFactory = factory;
        }
    }
}
