using System;
using System.Windows.Input;

namespace ZenbeTra.Core.Input
{
    /// <summary>
    /// Simple command for UI button's (known as relay command) structure (without parameters)
    /// </summary>
    public class Command : ICommand
    {
        # region private variables

        private readonly Action _execute;

        # endregion

        /// <summary>
        /// default Command constructor
        /// </summary>
        public Command(Action execute)
        {
            _execute = execute;
        }

        /// <summary>
        /// Never raised here, so bound controls keep their first CanExecute answer.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Determines whether this relay command can execute in its current state.
        /// </summary>
        /// <param name="parameter">Data used by the command. If the command does not require data to be passed, this object can be set to null.</param>
        /// <returns>true if this command can be executed; otherwise, false.</returns>
        public bool CanExecute(object parameter)
        {
            // Enabled whenever an action was given; the parameter is ignored.
            return _execute is not null;
        }

        /// <summary>
        /// Executes relay command
        /// </summary>
        public void Execute(object parameter)
        {
            _execute();
        }
    }
    /// <summary>
    /// Implementation of simple command for UI button's structure (with parameters)
    /// </summary>
    public class Command<T> : ICommand
    {
        public event EventHandler CanExecuteChanged;
        # region private variables

        private readonly Action<T> _execute;

    # endregion

    public Command(Action<T> execute)
        {
            _execute = execute;
        }

        public bool CanExecute(object parameter)
        {
            return _execute is not null;
        }

        public void Execute(object parameter)
        {
            // The parameter is cast to T: a mismatched type throws InvalidCastException, and null
            // throws when T is a non-nullable value type.
            _execute((T)parameter);
        }
    }
}
