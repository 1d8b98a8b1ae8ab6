// Stand-in for Prism (Microsoft.Practices.Prism.Interactivity): a trigger that runs its actions each time the
// interaction request in SourceObject is raised, with the request's event arguments.
using System.Windows;
using System.Windows.Interactivity;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;

namespace Microsoft.Practices.Prism.Interactivity
{
    public class InteractionRequestTrigger : System.Windows.Interactivity.TriggerBase
    {
        public static readonly DependencyProperty SourceObjectProperty = DependencyProperty.Register("SourceObject",
            typeof(object), typeof(InteractionRequestTrigger), new PropertyMetadata(null, OnSourceObjectChanged));

        public object SourceObject
        {
            get { return GetValue(SourceObjectProperty); }
            set { SetValue(SourceObjectProperty, value); }
        }

        private static void OnSourceObjectChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var trigger = (InteractionRequestTrigger)d;

            if (e.OldValue is IInteractionRequest oldRequest)
            {
                oldRequest.Raised -= trigger.OnRaised;
            }

            if (e.NewValue is IInteractionRequest newRequest)
            {
                newRequest.Raised += trigger.OnRaised;
            }
        }

        private void OnRaised(object sender, InteractionRequestedEventArgs e)
        {
            InvokeActions(e);
        }
    }
}
