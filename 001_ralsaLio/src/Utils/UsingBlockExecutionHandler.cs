/*
 * Wraps an action so that leaving a using block runs it. Empty is a shared instance whose action
 * does nothing.
 */
using System;

namespace ralsaLio.Utils
{
    public sealed class UsingBlockExecutionHandler : IDisposable
    {
        public static readonly UsingBlockExecutionHandler Empty = new UsingBlockExecutionHandler(() => { });
        private readonly Action disposeAction;

        public UsingBlockExecutionHandler(Action disposeAction)
        {
            this.disposeAction = disposeAction;
        }

        public void Dispose()
        {
            // Every Dispose call runs the action again, and a null action is skipped.
            disposeAction?.Invoke();
        }
    }
}
