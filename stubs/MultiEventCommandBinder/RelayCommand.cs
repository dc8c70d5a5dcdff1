// Stand-in for the MultiEventCommandBinder library: RelayCommand, an ICommand over an Action<object>.
// Only the members LORVAVEX calls, written from its callers.
using System;
using System.Windows.Input;

namespace MultiEventCommandBinder
{
    public class RelayCommand : ICommand
    {
        private readonly Action<object> execute;

        public RelayCommand(Action<object> execute)
        {
            if (execute == null) throw new ArgumentNullException("execute");
            this.execute = execute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            execute(parameter);
        }
    }
}
