// Stand-in for the application framework's WPF part (Calnolin.Windows.Input): one command over several; it can run
// when all of them (AND) or any of them (OR) can, and runs those that can, telling each failure to the error action.
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Calnolin.Logic;

namespace Calnolin.Windows.Input
{
    public class AggregatedCommand : IUICommand
    {
        public AggregatedCommand()
        {
            Commands.CollectionChanged += (sender, args) => RaiseCanExecuteChanged();
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public string Title { get; set; }

        public int Order { get; set; }

        public LogicalOperator LogicalOperator { get; set; }

        public Action<Exception> ExecutionErrorAction { get; set; }

        public ObservableCollection<ICommand> Commands { get; } = new ObservableCollection<ICommand>();

        public bool CanExecute(object parameter = null)
        {
            return Commands.Any() && (LogicalOperator == LogicalOperator.AND ? Commands.All(c => c.CanExecute(parameter)) : Commands.Any(c => c.CanExecute(parameter)));
        }

        public void Execute(object parameter = null)
        {
            foreach (var command in Commands.Where(c => c.CanExecute(parameter)).ToList())
            {
                try
                {
                    command.Execute(parameter);
                }
                catch (Exception e) when (ExecutionErrorAction != null)
                {
                    ExecutionErrorAction(e);
                }
            }
        }

        public void RaiseCanExecuteChanged()
        {
            CommandManager.InvalidateRequerySuggested();
        }
    }
}
