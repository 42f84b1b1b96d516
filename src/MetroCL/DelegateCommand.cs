/*
 * Adapts a delegate to ICommand: Execute passes its parameter straight to the delegate, CanExecute
 * always answers true, and CanExecuteChanged ignores handlers because that answer never changes.
 */
using System;
using System.Windows.Input;

namespace kaki104.MetroCL
{
    /// <summary>
    /// Command that runs a delegate with the command's parameter.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        private readonly Action<object> execute;

        public DelegateCommand(Action<object> execute)
        {
            this.execute = execute;
        }

        public event EventHandler CanExecuteChanged { add { } remove { } }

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
