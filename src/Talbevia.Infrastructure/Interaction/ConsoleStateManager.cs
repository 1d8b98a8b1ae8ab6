using System;

namespace Talbevia.Interaction
{
    /// <summary>
    /// The one place the console state is learned from: it follows the notifier it was last
    /// given and passes its changes on.
    /// </summary>
    public class ConsoleStateManager
    {
        private EventsNotifierBase _notifier;

        public static ConsoleStateManager Instance { get; } = new ConsoleStateManager();

        public event EventHandler<ConsoleStateEventArgs> StateChanged;

        public void ChangeNotifier(EventsNotifierBase notifier)
        {
            if (_notifier != null)
            {
                _notifier.StateChanged -= OnStateChanged;
            }

            _notifier = notifier;

            if (_notifier != null)
            {
                _notifier.StateChanged += OnStateChanged;
            }
        }

        private void OnStateChanged(object sender, ConsoleStateEventArgs args)
        {
            StateChanged?.Invoke(this, args);
        }
    }
}
