// Stand-in for Prism's commands (Prism.Commands), written from this program's calls; not the library.
using System;
using System.Linq.Expressions;
using System.Threading;
using System.Windows.Input;

namespace Prism.Commands
{
    /// <summary>
    /// Base of the delegate commands: an <see cref="ICommand"/> whose CanExecuteChanged is raised on
    /// request (<see cref="RaiseCanExecuteChanged"/>) or when an observed property changes.
    /// </summary>
    public abstract class DelegateCommandBase : ICommand
    {
        private readonly SynchronizationContext _synchronizationContext;

        /// <summary>
        /// Remembers the synchronization context of the creating thread (the UI thread for view
        /// models), so that CanExecuteChanged raised from a worker thread reaches bound controls there.
        /// </summary>
        protected DelegateCommandBase()
        {
            _synchronizationContext = SynchronizationContext.Current;
        }

        /// <summary>
        /// Occurs when the command's ability to execute may have changed.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Raises <see cref="CanExecuteChanged"/> so that bound controls ask <c>CanExecute</c> again.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            var handler = CanExecuteChanged;
            if (handler == null)
                return;

            if (_synchronizationContext != null && _synchronizationContext != SynchronizationContext.Current)
                _synchronizationContext.Post(state => handler(this, EventArgs.Empty), null);
            else
                handler(this, EventArgs.Empty);
        }

        bool ICommand.CanExecute(object parameter)
        {
            return CanExecute(parameter);
        }

        void ICommand.Execute(object parameter)
        {
            Execute(parameter);
        }

        /// <summary>
        /// Runs the command's execute delegate with the given command parameter.
        /// </summary>
        protected abstract void Execute(object parameter);

        /// <summary>
        /// Asks the command's can-execute delegate with the given command parameter.
        /// </summary>
        protected abstract bool CanExecute(object parameter);

        /// <summary>
        /// Raises <see cref="CanExecuteChanged"/> whenever the property named by the expression
        /// (e.g. <c>() => Instruction</c> or <c>() => ActCalibration.CertificateId</c>) changes.
        /// </summary>
        protected void ObservesPropertyInternal<T>(Expression<Func<T>> propertyExpression)
        {
            new PropertyObserver(propertyExpression, RaiseCanExecuteChanged);
        }
    }
}
