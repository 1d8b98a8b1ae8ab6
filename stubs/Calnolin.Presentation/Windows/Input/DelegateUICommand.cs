// Stand-in for the application framework's WPF part (Calnolin.Windows.Input): commands with a title and an
// order, as menus and buttons show them, that run an action while a condition holds.
using System;
using System.Windows.Input;

namespace Calnolin.Windows.Input
{
    public interface IUICommand : ICommand
    {
        string Title { get; }

        int Order { get; }

        void RaiseCanExecuteChanged();
    }

    public class DelegateUICommand<T> : IUICommand
    {
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;

        public DelegateUICommand(Action<T> execute, Func<T, bool> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        private EventHandler _canExecuteChanged;

        /// <summary>
        /// Also raised whenever WPF asks its commands again (input, focus), so that buttons follow states
        /// that change elsewhere.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add
            {
                _canExecuteChanged += value;
                CommandManager.RequerySuggested += value;
            }
            remove
            {
                _canExecuteChanged -= value;
                CommandManager.RequerySuggested -= value;
            }
        }

        public string Title { get; set; }

        public int Order { get; set; }

        public bool CanExecute(object parameter)
        {
            return _canExecute?.Invoke((T)parameter) ?? true;
        }

        public void Execute(object parameter)
        {
            _execute((T)parameter);
        }

        public void RaiseCanExecuteChanged()
        {
            _canExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public class DelegateUICommand : DelegateUICommand<object>
    {
        public DelegateUICommand(Action execute, Func<bool> canExecute = null)
            : base(p => execute(), canExecute == null ? (Func<object, bool>)null : p => canExecute())
        {
        }
    }
}
