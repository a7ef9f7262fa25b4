/*
 * A Prism DelegateCommand that waits briefly before executing and skips the run if the command can
 * no longer execute by then.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Prism.Commands;

namespace ralsaLio.Utils
{
    public class AsyncDelegateCommand : DelegateCommand
    {
        public AsyncDelegateCommand(Action executeMethod)
            : base(executeMethod)
        {
        }

        public AsyncDelegateCommand(Action executeMethod, Func<bool> canExecuteMethod)
            : base(executeMethod, canExecuteMethod)
        {
        }

        /// <summary>
        /// Hides the base method so chained calls keep the AsyncDelegateCommand type.
        /// </summary>
        public new AsyncDelegateCommand ObservesProperty<T>(Expression<Func<T>> propertyExpression)
        {
            base.ObservesPropertyInternal(propertyExpression);
            return this;
        }

        protected override async void Execute(object parameter)
        {
            // After the 30 ms wait CanExecute is checked again, so a state change in that window
            // cancels the run.
            await Task.Delay(30);
            if (!CanExecute(parameter))
            {
                return;
            }

            base.Execute(parameter);
        }
    }
}
