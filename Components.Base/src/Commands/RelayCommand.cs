using System;
using System.Windows.Input;

namespace Commands
{
    /// <summary>
    /// A command that runs an action with the command parameter; it can always run.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action<object> execute;

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public RelayCommand(Action<object> execute)
        {
            this.execute = execute ?? throw new ArgumentNullException("execute");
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
