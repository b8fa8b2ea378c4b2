/*
 * Wraps an execute delegate and an optional predicate as an ICommand, passing the command
 * parameter through to both unchanged.
 */
using System;
using System.Windows.Input;

namespace LORVIVIO.Editor
{
    /// <summary>
    /// Command that calls the given handlers. CanExecuteChanged follows
    /// CommandManager.RequerySuggested, so CommandManager.InvalidateRequerySuggested re-queries it.
    /// </summary>
    public class RelayCommand : ICommand
    {
        #region Fields
        private readonly Action<object> _execute;

        private readonly Func<object, bool> _canExecute;
        #endregion

        #region Constructors
        /// <summary>
        /// When canExecute is null, CanExecute returns true for every parameter.
        /// </summary>
        public RelayCommand(Action<object> execute, Func<object, bool> canExecute = null)
        {
            if (execute == null)
            {
                throw new ArgumentNullException(nameof(execute));
            }

            _execute = execute;
            _canExecute = canExecute;
        }
        #endregion

        #region ICommand
        public event EventHandler CanExecuteChanged
        {
            // Handlers are attached to the static CommandManager.RequerySuggested event, so
            // removing one needs the same delegate instance that was added.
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
        #endregion
    }
}
