/*
 * Wraps two delegates as an ICommand: Execute passes the parameter to the action, and CanExecute
 * passes it to the predicate.
 */
using System;
using System.Windows.Input;

namespace SellaTix.Upgrade.Commands
{
    public class SimpleCommand : ICommand
    {
        private readonly Action<object> executeHandle;
        private readonly Func<object, bool> canExecuteHandle;

        public event EventHandler CanExecuteChanged;

        public SimpleCommand(Action<object> executeHandle, Func<object, bool> canExecuteHandle)
        {
            this.executeHandle = executeHandle;
            this.canExecuteHandle = canExecuteHandle;
        }

        public bool CanExecute(object parameter)
        {
            // A null predicate leaves the command always enabled.
            return this.canExecuteHandle == null ? true : canExecuteHandle(parameter);
        }

        public void Execute(object parameter)
        {
            // A null action makes Execute a no-op.
            this.executeHandle?.Invoke(parameter);
        }
    }
}
