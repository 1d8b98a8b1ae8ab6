// Stand-in for the application framework's WPF part (Calnolin.Presentation.Prism.TriggerActions.Extensions):
// attaches to an element a trigger that runs the given action whenever the request set as its source is raised.
using System.Windows;
using TriggerAction = System.Windows.Interactivity.TriggerAction;
using Interaction = System.Windows.Interactivity.Interaction;
using Microsoft.Practices.Prism.Interactivity;

namespace Calnolin.Presentation.Prism.TriggerActions.Extensions
{
    public static class TriggerActionsExtensions
    {
        public static InteractionRequestTrigger AttachInteractionTrigger(this DependencyObject element, TriggerAction action)
        {
            var trigger = new InteractionRequestTrigger();
            if (action != null)
            {
                trigger.Actions.Add(action);
            }

            Interaction.GetTriggers(element).Add(trigger);
            return trigger;
        }
    }
}
