/*
 * Routes ICommand to two delegates: Execute calls the action, and CanExecute calls the predicate,
 * treating a missing predicate as always true.
 */
using System;
using System.Windows.Input;

namespace ValvoTec.Core
{
    /// <summary>
    /// Command that hands Execute and CanExecute to the delegates it is made with.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Func<object, bool> _canExecute;

        public RelayCommand(Action<object> execute, Func<object, bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        /// <summary>
        /// Handlers are handed to CommandManager.RequerySuggested, so WPF re-queries CanExecute on
        /// its own input events; the command never raises the event itself.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }
    }
}
