// Part of the Prism stand-in: the result a navigation service returns.
using System;

namespace Prism.Navigation
{
    internal class NavigationResult : INavigationResult
    {
        public bool Success => Exception == null;

        public Exception Exception { get; }

        public NavigationResult(Exception exception = null)
        {
            Exception = exception;
        }
    }
}
