// Stand-in for Prism.Core's DelegateCommandBase: an ICommand whose CanExecuteChanged can be raised
// by hand or by watched properties.
using System;
using System.Linq.Expressions;
using System.Threading;
using System.Windows.Input;

namespace Prism.Commands
{
    public abstract class DelegateCommandBase : ICommand
    {
        /// <summary>
        /// The context the command was made on; CanExecuteChanged is raised there.
        /// </summary>
        private readonly SynchronizationContext synchronizationContext = SynchronizationContext.Current;

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Raised on the context the command was created on when called from another one, so
        /// bound controls update on their own thread.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            EventHandler handler = CanExecuteChanged;
            if (handler == null)
            {
                return;
            }

            if (synchronizationContext != null && synchronizationContext != SynchronizationContext.Current)
            {
                synchronizationContext.Post(_ => handler.Invoke(this, EventArgs.Empty), null);
            }
            else
            {
                handler.Invoke(this, EventArgs.Empty);
            }
        }

        void ICommand.Execute(object parameter)
        {
            Execute(parameter);
        }

        bool ICommand.CanExecute(object parameter)
        {
            return CanExecute(parameter);
        }

        protected abstract void Execute(object parameter);

        protected abstract bool CanExecute(object parameter);

        /// <summary>
        /// Raises CanExecuteChanged whenever the property at the end of the expression, or any
        /// object on its path, changes (e.g. () => Settings.IsSecured).
        /// </summary>
        protected void ObservesPropertyInternal<T>(Expression<Func<T>> propertyExpression)
        {
            PropertyObserver.Observe(propertyExpression.Body, RaiseCanExecuteChanged);
        }
    }
}
