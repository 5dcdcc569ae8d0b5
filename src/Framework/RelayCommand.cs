/*
 * Adapts a delegate to WPF's ICommand, with an optional predicate that decides whether the command
 * may run.
 */
using System;
using System.Diagnostics;
using System.Windows.Input;

namespace Consolidator.Framework
{
    public class RelayCommand : ICommand
    {
        public RelayCommand(Action<object> execute) : this(execute, null) { }

        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
        {
            // A command without an action is rejected at construction, so Execute never calls a
            // null delegate.
            if (execute == null)
                throw new ArgumentNullException(nameof(execute));

            _execute = execute;
            _canExecute = canExecute;
        }

        [DebuggerStepThrough]
        public bool CanExecute(object parameter) => _canExecute == null || _canExecute(parameter);

        /// <summary>
        /// Handlers are attached to CommandManager.RequerySuggested, so WPF asks CanExecute again
        /// on its own requery events.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        /// <summary>
        /// Runs the action without consulting CanExecute.
        /// </summary>
        public void Execute(object parameter) => _execute(parameter);

        private readonly Action<object> _execute;
        private readonly Predicate<object> _canExecute;
    }
}
