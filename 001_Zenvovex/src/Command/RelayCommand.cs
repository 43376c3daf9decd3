using System;
using System.Windows.Input;

namespace Zenvovex.Command
{
    /// <summary>
    ///     An command whose sole purpose is to relay its functionality to other objects by invoking delegates.
    ///     The default return value for the CanExecute method is 'true'.
    /// </summary>
    /// <remarks>
    ///     The general-purpose RelayCommand implementation.  It acts as a delegate for ICommand activity, and frees the
    ///     developer from building single-use command classes for every trivial use.
    ///     public ICommand SaveCommand = new RelayCommand( () => Save( "User clicked Save!" ));
    /// </remarks>
    public class RelayCommand<T> : ICommand
    {
        #region Fields

        /// <summary>
        ///     Predicate calculating if the command is able to execute.
        /// </summary>
        private readonly Predicate<T> _canExecute;

        /// <summary>
        ///     Action to execute when requested.
        /// </summary>
        private readonly Action<T> _execute;

        #endregion

        #region Constructors

        /// <summary>
        ///     Create a new instance of the <see cref="RelayCommand{T}"/> class.
        /// </summary>
        /// <param name="execute">The action to execution.</param>
        public RelayCommand(Action<T> execute)
          : this(execute, null)
        {
            _execute = execute;
        }

        /// <summary>
        ///     Create a new instance of the <see cref="RelayCommand{T}"/> class.
        /// </summary>
        /// <param name="execute">The action to execute.</param>
        /// <param name="canExecute">Predicate calculating if the command is able to execute.</param>
        public RelayCommand(Action<T> execute, Predicate<T> canExecute)
        {
            // A null action is rejected at construction, so Execute never calls a null delegate.
            if (execute == null)
                throw new ArgumentNullException("execute");

            _execute = execute;
            _canExecute = canExecute;
        }

        #endregion

        #region Event Management

        /// <summary>
        ///     Event when the command's ability to execute changes.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            // Forwarded to CommandManager.RequerySuggested, so WPF re-checks CanExecute by itself
            // after input and focus changes. Nothing here raises the event, and CommandManager
            // holds these handlers weakly.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        #endregion

        #region ICommand Implementation

        /// <summary>
        ///     Calculates if the command can execute.
        /// </summary>
        /// <param name="parameter">Parameter for the command, if required.</param>
        /// <returns>A value indicating if the command can be executed.</returns>
        public bool CanExecute(object parameter)
        {
            // A null predicate means the command can always run. The cast throws for a parameter
            // of another type, and for null when T is a value type. WPF can call this with a null
            // parameter before the binding supplies one.
            return _canExecute == null || _canExecute((T)parameter);
        }

        /// <summary>
        ///     Execute the command.
        /// </summary>
        /// <param name="parameter">Parameter for the command, if required.</param>
        public void Execute(object parameter)
        {
            // Same cast rule as CanExecute.
            _execute((T)parameter);
        }

        #endregion
    }

    /// <summary>
    ///     An command whose sole purpose is to relay its functionality to other objects by invoking delegates.
    ///     The default return value for the CanExecute method is 'true'.
    /// </summary>
    /// <remarks>
    ///     The general-purpose RelayCommand implementation.  It acts as a delegate for ICommand activity, and frees the
    ///     developer from building single-use command classes for every trivial use.
    ///     public ICommand SaveCommand = new RelayCommand( () => Save( "User clicked Save!" ));
    /// </remarks>
    public class RelayCommand : ICommand
    {
        #region Declarations
        private readonly Action<object> execute;
        private readonly Predicate<object> canExecute;
        #endregion

        #region Constructors
        public RelayCommand(Action<object> execute) : this(execute, null) { }
        /// <summary>
        /// Untyped variant: the parameter reaches the delegates as object with no cast, so any
        /// value, including null, is accepted.
        /// </summary>
        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
        {
            if (execute == null)
                throw new ArgumentNullException("execute");
            this.execute = execute;
            this.canExecute = canExecute;
        }
        #endregion

        #region ICommand Members
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return canExecute == null ? true : canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            execute(parameter);
        }
        #endregion
    }
}
