/*
 * Internal contract exposing a command that removes focus.
 */
using Prism.Commands;

namespace ralsaLio.ViewModels.Interfaces
{
    internal interface IUnfocusableViewModel
    {
        DelegateCommand UnfocusCommand { get; }
    }
}
