/*
 * Finds a page's position in the navigation stack of the NavigationMenu shown as the RootPage
 * detail.
 */
using System.Linq;
using ralsaLio.Views;
using Xamarin.Forms;

namespace ralsaLio.Utils
{
    public static class ViewHelpers
    {
        public static int GetIndexOfPageInNavigationStack(Page page)
        {
            return GetIndexOfPageInNavigationStack(GetNavigationMenu(), page);
        }

        public static int GetIndexOfPageInNavigationStack(NavigationMenu navigationMenu, Page page)
        {
            // Returns -1 when the menu, its navigation or its stack is missing. A page that is not
            // in the stack also gives -1 through IndexOf.
            var pageIndex = -1;

            var idx = navigationMenu?.Navigation?.NavigationStack?.ToList()
                .IndexOf(page);
            if (!idx.HasValue)
            {
                return pageIndex;
            }

            return idx.GetValueOrDefault();
        }

        public static NavigationMenu GetNavigationMenu()
        {
            return (Application.Current.MainPage as RootPage)?.Detail as NavigationMenu;
        }
    }
}
