/*
 * Adapts two delegates into a WPF ICommand: Execute runs the action and CanExecute asks the
 * predicate. The command parameter is ignored by both.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace ZenviVel.Commands
{
    public sealed class RelayCommand : ICommand
    {
        private Action _action;
        private Func<bool> _canExecute;

        /// <summary>
        /// Handlers are forwarded to CommandManager.RequerySuggested, so WPF calls CanExecute again
        /// whenever it re-queries commands.
        /// </summary>
        public event EventHandler? CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public RelayCommand(Action action, Func<bool> canExecute)
        {
            _action = action;
            _canExecute = canExecute;
        }

        public bool CanExecute(object? parameter) { return _canExecute(); }

        public void Execute(object? parameter) { _action(); }
    }
}
