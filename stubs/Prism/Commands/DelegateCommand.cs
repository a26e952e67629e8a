// Stand-in for Prism's commands (Prism.Commands), written from this program's calls; not the library.
using System;
using System.Linq.Expressions;

namespace Prism.Commands
{
    /// <summary>
    /// A command without parameter that calls an execute delegate and asks a can-execute delegate.
    /// </summary>
    public class DelegateCommand : DelegateCommandBase
    {
        private readonly Action _executeMethod;
        private readonly Func<bool> _canExecuteMethod;

        /// <summary>
        /// Creates a command that can always execute.
        /// </summary>
        public DelegateCommand(Action executeMethod)
            : this(executeMethod, () => true)
        {
        }

        /// <summary>
        /// Creates a command that executes <paramref name="executeMethod"/> and is enabled while
        /// <paramref name="canExecuteMethod"/> returns true.
        /// </summary>
        public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod)
        {
            if (executeMethod == null)
                throw new ArgumentNullException(nameof(executeMethod));
            _executeMethod = executeMethod;
            _canExecuteMethod = canExecuteMethod ?? (() => true);
        }

        /// <summary>
        /// Runs the execute delegate.
        /// </summary>
        public void Execute()
        {
            _executeMethod();
        }

        /// <summary>
        /// Returns what the can-execute delegate answers.
        /// </summary>
        public bool CanExecute()
        {
            return _canExecuteMethod();
        }

        /// <summary>
        /// Raises CanExecuteChanged whenever the given property changes; returns this command so
        /// that calls can be chained.
        /// </summary>
        public DelegateCommand ObservesProperty<T>(Expression<Func<T>> propertyExpression)
        {
            ObservesPropertyInternal(propertyExpression);
            return this;
        }

        /// <inheritdoc />
        protected override void Execute(object parameter)
        {
            Execute();
        }

        /// <inheritdoc />
        protected override bool CanExecute(object parameter)
        {
            return CanExecute();
        }
    }
}
