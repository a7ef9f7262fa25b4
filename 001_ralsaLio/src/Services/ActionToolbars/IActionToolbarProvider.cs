/*
 * Declares a provider that hands out toolbar items for a page and accepts the page's navigation
 * service.
 */
using System.Collections.Generic;
using Prism.Navigation;

namespace ralsaLio.Services.ActionToolbars
{
    public interface IActionToolbarProvider
    {
        IList<Xamarin.Forms.ToolbarItem> GetSupportedToolbarItems();

        void Initialize(INavigationService navigationService);
    }
}
