/*
 * Looks up view models through the pages of the NavigationMenu that is hosted as the RootPage
 * detail.
 */
using System.Linq;
using Prism.Mvvm;
using Xamarin.Forms;
using ralsaLio.Views;

namespace ralsaLio.Utils
{
    public static class ViewModelHelpers
    {
        public static TViewModel GetViewModelInstance<TViewModel>(bool mustBeCurrentPage) where TViewModel : BindableBase
        {
            var menuPage = (Application.Current.MainPage as RootPage)?.Detail as NavigationMenu;
            // With mustBeCurrentPage set, only the visible page's binding context is checked.
            // Otherwise the first page in the stack whose context is a TViewModel is used, and the
            // result is null when none matches or the menu is absent.
            if (mustBeCurrentPage)
            {
                return menuPage?.CurrentPage?.BindingContext as TViewModel;
            }

            return menuPage?.Navigation?.NavigationStack
                ?.Select(i => i.BindingContext)
                ?.FirstOrDefault(i => i is TViewModel) as TViewModel;
        }

        public static bool IsViewModelVisible(this BindableBase viewModel)
        {
            var menuPage = (Application.Current.MainPage as RootPage)?.Detail as NavigationMenu;
            // The comparison is by reference, so another instance of the same view model type
            // counts as not visible.
            return (menuPage?.CurrentPage?.BindingContext != null) && (menuPage.CurrentPage.BindingContext == viewModel);
        }
    }
}
