/*
 * Marks a view model that exposes a custom API URL helper.
 */
using ralsaLio.ViewModels.Helpers;

namespace ralsaLio.ViewModels.Interfaces
{
    public interface ICustomApiUrlViewModel
    {
        ICustomApiUrlViewModelHelper CustomApiUrlHelper { get; }
    }
}
