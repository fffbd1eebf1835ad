using System;
using System.Windows.Input;

namespace FTM.UI.Common.PeopleFilterDialogWPF.Helpers
{
    /// <summary>
    /// An <see cref="ICommand"/> whose delegates can be attached for <see cref="Execute"/> and <see cref="CanExecute"/>.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        private readonly Predicate<object> _canExecute;
        private readonly Action<object> _execute;
        /// <summary>
        /// Set only by the parameterless Action constructors. Execute calls it when _execute is
        /// null.
        /// </summary>
        private readonly Action _emptyExecute;

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Initializes a new instance of <see cref="DelegateCommand"/>.
        /// </summary>
        /// <param name="execute">Delegate to execute when Execute is called on the command.  This can be null to just hook up a CanExecute delegate.</param>
        /// <param name="canExecute">Delegate to execute when CanExecute is called on the command.  This can be null.</param>
        public DelegateCommand(Action<object> execute, Predicate<object> canExecute)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public DelegateCommand(Action execute, Predicate<object> canExecute)
        {
            _emptyExecute = execute;
            _canExecute = canExecute;
        }

        /// <summary>
        /// Initializes a new instance of <see cref="DelegateCommand"/>.
        /// </summary>
        /// <param name="execute">Delegate to execute when Execute is called on the command.  This can be null to just hook up a CanExecute delegate.</param>
        public DelegateCommand(Action<object> execute)
            : this(execute, null)
        {
        }

        /// <summary>
        /// Chooses the Action overload, so Execute ignores its parameter for commands built this
        /// way.
        /// </summary>
        public DelegateCommand(Action execute)
            : this(execute, null)
        {
        }

        /// <summary>
        /// Determines if the command can be executed.
        /// </summary>
        /// <param name="parameter">Data used by the command.
        /// If the command does not require data to be passed, this object can be set to null.</param>
        public virtual bool CanExecute(object parameter)
        {
            // If there are no _canExecute CanExecute is always true
            if (_canExecute == null)

                return true;



            return _canExecute(parameter);
        }

        /// <summary>
        /// Executes the command.
        /// </summary>
        /// <param name="parameter">Data used by the command.
        /// If the command does not require data to be passed, this object can be set to null.</param>
        public void Execute(object parameter)
        {

            // Which delegate runs depends on the constructor used. The Action<object> form wins
            // when it is set.
            if (_execute == null)
            {
                _emptyExecute();
                return;
            }
            _execute(parameter);

        }

        /// <summary>
        /// Raises the <see cref="CanExecuteChanged"/> event.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            // This is never raised automatically. Callers must invoke RaiseCanExecuteChanged when
            // the predicate's result may change, so WPF asks CanExecute again.
            if (CanExecuteChanged != null)
                CanExecuteChanged(this, new EventArgs());
        }
    }
}
