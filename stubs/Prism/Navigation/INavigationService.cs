// Stand-in for Prism's INavigationService: page navigation by URI from the page it belongs to.
using System.Threading.Tasks;

namespace Prism.Navigation
{
    public interface INavigationService
    {
        /// <summary>
        /// "/A/B" replaces the main page; "A/B" goes on from the current page; each leading "../"
        /// takes one page off the navigation stack. A segment may carry a query ("A?x=1"), whose
        /// values come before the given parameters. useModalNavigation null pushes inside the
        /// current NavigationPage where there is one, modally otherwise. Never throws: failures
        /// come back in the result.
        /// </summary>
        Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true);

        /// <summary>
        /// Pops the current page from its NavigationPage, or its modal page when it is the only
        /// page there; the page below receives the parameters in OnNavigatedTo.
        /// </summary>
        Task<INavigationResult> GoBackAsync(INavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true);

        /// <summary>
        /// The names of the pages from the main page to the current page, e.g.
        /// "/RootPage/NavigationMenu/CashBoxPage/SettingsPage".
        /// </summary>
        string GetNavigationUriPath();
    }
}
