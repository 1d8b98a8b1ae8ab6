// Stand-in for the installer host's UI extension (Xeam.UI.Extension): a command that runs an action
// while a condition holds; the owner re-raises the condition when what it tests changes.
using System;
using System.Windows.Input;

namespace Xeam.UI.Extension
{
    public class DelegateUICommand : ICommand
    {
        private readonly Action execute;
        private readonly Func<bool> canExecute;

        public DelegateUICommand(Action execute, Func<bool> canExecute)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => canExecute();

        public void Execute(object parameter) => execute();

        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }
}
