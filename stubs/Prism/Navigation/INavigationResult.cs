// Stand-in for Prism's INavigationResult: whether a navigation happened, and why not.
using System;

namespace Prism.Navigation
{
    public interface INavigationResult
    {
        bool Success { get; }

        Exception Exception { get; }
    }
}
