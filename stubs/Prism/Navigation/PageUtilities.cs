// Part of the Prism stand-in: walks pages and calls the navigation interfaces on pages and their
// view models.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Prism.Navigation
{
    internal static class PageUtilities
    {
        private static readonly ConditionalWeakTable<Page, object> pagesPoppedByNavigationService = new ConditionalWeakTable<Page, object>();

        /// <summary>
        /// Asks the page and its view model; either may refuse.
        /// </summary>
        public static async Task<bool> CanNavigateAsync(Page page, INavigationParameters parameters)
        {
            foreach (IConfirmNavigationAsync confirm in GetTargets<IConfirmNavigationAsync>(page, Tabs.None))
            {
                if (!await confirm.CanNavigateAsync(parameters))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The page, its view model and, for a TabbedPage, the tab on show (its CurrentPage) and
        /// its view model, as Prism does: the other tabs are not told.
        /// </summary>
        public static void OnNavigatedFrom(Page page, INavigationParameters parameters)
        {
            foreach (INavigatedAware aware in GetTargets<INavigatedAware>(page, Tabs.Shown))
            {
                aware.OnNavigatedFrom(parameters);
            }
        }

        public static void OnNavigatedTo(Page page, INavigationParameters parameters)
        {
            foreach (INavigatedAware aware in GetTargets<INavigatedAware>(page, Tabs.Shown))
            {
                aware.OnNavigatedTo(parameters);
            }
        }

        /// <summary>
        /// Destroys the page with every page it holds (navigation stack, detail, tabs) and their
        /// view models, innermost first.
        /// </summary>
        public static void DestroyPage(Page page)
        {
            switch (page)
            {
                case NavigationPage navigationPage:
                    foreach (Page stackPage in navigationPage.Navigation.NavigationStack.Reverse().ToList())
                    {
                        DestroyPage(stackPage);
                    }
                    break;
                case MasterDetailPage masterDetailPage when masterDetailPage.Detail != null:
                    DestroyPage(masterDetailPage.Detail);
                    break;
            }

            foreach (IDestructible destructible in GetTargets<IDestructible>(page, Tabs.All))
            {
                destructible.Destroy();
            }
        }

        /// <summary>
        /// The NavigationPage holding the page, directly or through a TabbedPage or CarouselPage.
        /// </summary>
        public static NavigationPage GetParentNavigationPage(Page page)
        {
            return GetPageInNavigationStack(page)?.Parent as NavigationPage;
        }

        /// <summary>
        /// The page itself, or the TabbedPage or CarouselPage that holds it as a tab.
        /// </summary>
        public static Page GetPageInNavigationStack(Page page)
        {
            return page?.Parent is TabbedPage || page?.Parent is CarouselPage ? (Page)page.Parent : page;
        }

        /// <summary>
        /// The page shown inside: a NavigationPage's current page, a MasterDetailPage's detail.
        /// </summary>
        public static Page GetActivePage(Page page)
        {
            while (true)
            {
                switch (page)
                {
                    case NavigationPage navigationPage when navigationPage.CurrentPage != null:
                        page = navigationPage.CurrentPage;
                        break;
                    case MasterDetailPage masterDetailPage when masterDetailPage.Detail != null:
                        page = masterDetailPage.Detail;
                        break;
                    default:
                        return page;
                }
            }
        }

        public static void MarkPoppedByNavigationService(Page page)
        {
            pagesPoppedByNavigationService.Remove(page);
            pagesPoppedByNavigationService.Add(page, null);
        }

        /// <summary>
        /// True once for a page that the navigation service popped itself.
        /// </summary>
        public static bool TakePoppedByNavigationServiceMark(Page page)
        {
            return pagesPoppedByNavigationService.Remove(page);
        }

        private static IEnumerable<T> GetTargets<T>(Page page, Tabs tabs)
        {
            var targets = new List<object> { page, page.BindingContext };
            if (tabs != Tabs.None && page is TabbedPage tabbedPage)
            {
                foreach (Page tab in tabbedPage.Children.Where(tab => tabs == Tabs.All || tab == tabbedPage.CurrentPage))
                {
                    targets.Add(tab);
                    targets.Add(tab.BindingContext);
                }
            }

            // A tab without a view model of its own shares its TabbedPage's one: call it once.
            var distinctTargets = new List<T>();
            foreach (T target in targets.OfType<T>())
            {
                if (!distinctTargets.Any(t => ReferenceEquals(t, target)))
                {
                    distinctTargets.Add(target);
                }
            }

            return distinctTargets;
        }

        /// <summary>
        /// Which tabs of a TabbedPage are reached besides the page itself.
        /// </summary>
        private enum Tabs
        {
            None,
            Shown,
            All
        }
    }
}
