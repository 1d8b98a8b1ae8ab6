// Stand-in for System.Windows.Interactivity: a trigger holds actions and runs them on the element that it is
// attached to through Interaction.Triggers. Triggers and actions are freezables held in collections on the
// element, so bindings on them resolve against the element's DataContext.
using System.Windows.Markup;
using System.Windows.Media.Animation;

namespace System.Windows.Interactivity
{
    [ContentProperty("Actions")]
    public abstract class TriggerBase : Animatable
    {
        public TriggerBase()
        {
            Actions = new FreezableCollection<TriggerAction>();
        }

        public FreezableCollection<TriggerAction> Actions { get; }

        public DependencyObject AssociatedObject { get; private set; }

        public void Attach(DependencyObject associatedObject)
        {
            AssociatedObject = associatedObject;
            foreach (var action in Actions)
            {
                action.Attach(associatedObject);
            }
        }

        /// <summary>
        /// Actions added after the trigger was attached are attached as they run.
        /// </summary>
        protected void InvokeActions(object parameter)
        {
            foreach (var action in Actions)
            {
                if (action.AssociatedObject == null)
                {
                    action.Attach(AssociatedObject);
                }

                action.CallInvoke(parameter);
            }
        }

        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)Activator.CreateInstance(GetType());
        }
    }

    public static class Interaction
    {
        private static readonly DependencyProperty TriggersProperty = DependencyProperty.RegisterAttached("ShadowTriggers",
            typeof(FreezableCollection<TriggerBase>), typeof(Interaction), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// The element's triggers, made on first use; each trigger added is attached to the element.
        /// </summary>
        public static FreezableCollection<TriggerBase> GetTriggers(DependencyObject obj)
        {
            var triggers = (FreezableCollection<TriggerBase>)obj.GetValue(TriggersProperty);
            if (triggers == null)
            {
                triggers = new FreezableCollection<TriggerBase>();
                ((Collections.Specialized.INotifyCollectionChanged)triggers).CollectionChanged += (sender, args) =>
                {
                    if (args.NewItems == null)
                    {
                        return;
                    }

                    foreach (TriggerBase trigger in args.NewItems)
                    {
                        trigger.Attach(obj);
                    }
                };
                obj.SetValue(TriggersProperty, triggers);
            }

            return triggers;
        }
    }
}
