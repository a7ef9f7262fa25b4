/*
 * Holds the current Xamarin.Forms page and its view model.
 */
using Xamarin.Forms;

namespace ralsaLio.ViewModels.BaseViewModels
{
    public interface ICurrentPageSupportViewModel
    {
        Page CurrentPage { get; set; }

        ViewModelBase CurrentViewModel { get; set; }
    }
}
