// Stand-in for Prism's commands (Prism.Commands), written from this program's calls; not the library.
using System;

namespace Prism.Commands
{
    /// <summary>
    /// A command whose command parameter of type <typeparamref name="T"/> is handed to the execute
    /// and can-execute delegates.
    /// </summary>
    public class DelegateCommand<T> : DelegateCommandBase
    {
        private readonly Action<T> _executeMethod;
        private readonly Func<T, bool> _canExecuteMethod;

        /// <summary>
        /// Creates a command that can always execute.
        /// </summary>
        public DelegateCommand(Action<T> executeMethod)
            : this(executeMethod, parameter => true)
        {
        }

        /// <summary>
        /// Creates a command that executes <paramref name="executeMethod"/> and is enabled for a
        /// parameter while <paramref name="canExecuteMethod"/> returns true for it.
        /// </summary>
        public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod)
        {
            if (executeMethod == null)
                throw new ArgumentNullException(nameof(executeMethod));
            _executeMethod = executeMethod;
            _canExecuteMethod = canExecuteMethod ?? (parameter => true);
        }

        /// <summary>
        /// Runs the execute delegate with the parameter.
        /// </summary>
        public void Execute(T parameter)
        {
            _executeMethod(parameter);
        }

        /// <summary>
        /// Returns what the can-execute delegate answers for the parameter.
        /// </summary>
        public bool CanExecute(T parameter)
        {
            return _canExecuteMethod(parameter);
        }

        /// <inheritdoc />
        protected override void Execute(object parameter)
        {
            Execute(parameter == null ? default(T) : (T)parameter);
        }

        /// <inheritdoc />
        protected override bool CanExecute(object parameter)
        {
            return CanExecute(parameter == null ? default(T) : (T)parameter);
        }
    }
}
