/*
 * Views exposing a command that removes focus.
 */
using Prism.Commands;

namespace ralsaLio.Views.Interfaces
{
    public interface IUnfocusable
    {
        DelegateCommand UnfocusCommand { get; }
    }
}
