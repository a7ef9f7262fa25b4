/*
 * Exposes the Xamarin.Forms toolbar items a view model supplies.
 */
using System.Collections.Generic;

namespace ralsaLio.ViewModels.BaseViewModels
{
    public interface IToolbarSupportedViewModel
    {
        IList<Xamarin.Forms.ToolbarItem> ToolbarItems { get; }
    }
}
