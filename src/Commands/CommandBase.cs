/*
 * Base class for WPF commands: CanExecute returns true unless overridden, and subclasses call
 * OnCanExecuteChanged to make bound controls re-query it.
 */
using System;
using System.Windows.Input;

namespace identity_auth_windows.Commands
{
    public abstract class CommandBase : ICommand
    {
        public event EventHandler CanExecuteChanged;
        public virtual bool CanExecute(object parameter) => true;

        public abstract void Execute(object parameter);

        protected void OnCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, new EventArgs());
        }
    }
}
