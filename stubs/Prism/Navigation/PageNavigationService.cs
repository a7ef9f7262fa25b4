// Stand-in for Prism.Forms' PageNavigationService: navigation by URI over Xamarin.Forms pages,
// with the protected steps 001's MkPageNavigationService overrides and calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prism.Behaviors;
using Prism.Common;
using Prism.Ioc;
using Prism.Mvvm;
using Xamarin.Forms;

namespace Prism.Navigation
{
    public class PageNavigationService : INavigationService
    {
        /// <summary>
        /// The message of the error a refused navigation ends with; callers match it.
        /// </summary>
        private const string NavigationRefusedMessage = "IConfirmNavigation returned false";

        private const string GoBackSegment = "..";

        private readonly IContainerProvider container;
        private readonly IApplicationProvider applicationProvider;
        private readonly IPageBehaviorFactory pageBehaviorFactory;

        /// <summary>
        /// The page whose view model got this service; null for a service of the whole app.
        /// </summary>
        internal Page Page { get; set; }

        public PageNavigationService(IContainerProvider container, IApplicationProvider applicationProvider, IPageBehaviorFactory pageBehaviorFactory)
        {
            this.container = container;
            this.applicationProvider = applicationProvider;
            this.pageBehaviorFactory = pageBehaviorFactory;
        }

        public async Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true)
        {
            try
            {
                Queue<string> segments = UriParsingHelper.GetUriSegments(name);
                if (UriParsingHelper.IsAbsolute(name))
                {
                    await ProcessNavigationForRootPage(segments.Dequeue(), segments, parameters, useModalNavigation, animated);
                }
                else
                {
                    await ProcessNavigation(GetCurrentPage(), segments, parameters, useModalNavigation, animated);
                }

                return new NavigationResult();
            }
            catch (Exception e)
            {
                return new NavigationResult(e);
            }
        }

        public async Task<INavigationResult> GoBackAsync(INavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true)
        {
            try
            {
                parameters = parameters ?? new NavigationParameters();

                Page page = GetCurrentPage();
                Page stackPage = PageUtilities.GetPageInNavigationStack(page);
                NavigationPage navigationPage = stackPage?.Parent as NavigationPage;
                INavigation mainNavigation = applicationProvider.MainPage.Navigation;

                Page poppedPage;
                Page previousPage;
                Func<Task> goBack;
                if (useModalNavigation != true && navigationPage != null && navigationPage.Navigation.NavigationStack.Count > 1)
                {
                    IReadOnlyList<Page> stack = navigationPage.Navigation.NavigationStack;
                    poppedPage = stackPage;
                    previousPage = stack[stack.Count - 2];
                    goBack = async () =>
                    {
                        PageUtilities.MarkPoppedByNavigationService(stackPage);
                        await navigationPage.PopAsync(animated);
                    };
                }
                else
                {
                    poppedPage = (Page)navigationPage ?? stackPage;
                    List<Page> modalStack = mainNavigation.ModalStack.ToList();
                    int modalIndex = modalStack.IndexOf(poppedPage);
                    if (modalIndex < 0)
                    {
                        throw new InvalidOperationException("There is no page to go back to.");
                    }

                    previousPage = PageUtilities.GetActivePage(modalIndex > 0 ? modalStack[modalIndex - 1] : applicationProvider.MainPage);
                    goBack = () => mainNavigation.PopModalAsync(animated);
                }

                if (!await PageUtilities.CanNavigateAsync(page, parameters))
                {
                    throw new Exception(NavigationRefusedMessage);
                }

                await goBack();

                PageUtilities.OnNavigatedFrom(page, parameters);
                PageUtilities.OnNavigatedTo(previousPage, parameters);
                PageUtilities.DestroyPage(poppedPage);

                return new NavigationResult();
            }
            catch (Exception e)
            {
                return new NavigationResult(e);
            }
        }

        /// <summary>
        /// A tab is named by its TabbedPage; a modal page follows the path of the page below it.
        /// </summary>
        public string GetNavigationUriPath()
        {
            var names = new List<string>();
            List<Page> modalStack = applicationProvider.MainPage.Navigation.ModalStack.ToList();

            Page page = GetCurrentPage();
            while (page != null)
            {
                Page parent = page.Parent as Page;
                if (parent is TabbedPage || parent is CarouselPage)
                {
                    page = parent;
                    continue;
                }

                if (parent is NavigationPage navigationPage)
                {
                    List<Page> stack = navigationPage.Navigation.NavigationStack.ToList();
                    for (int i = stack.IndexOf(page); i >= 0; i--)
                    {
                        names.Insert(0, PageNavigationRegistry.GetPageNavigationName(stack[i].GetType()));
                    }

                    page = navigationPage;
                    continue;
                }

                names.Insert(0, PageNavigationRegistry.GetPageNavigationName(page.GetType()));
                if (parent != null)
                {
                    page = parent;
                    continue;
                }

                int modalIndex = modalStack.IndexOf(page);
                page = modalIndex < 0
                    ? null
                    : PageUtilities.GetActivePage(modalIndex > 0 ? modalStack[modalIndex - 1] : applicationProvider.MainPage);
            }

            return "/" + string.Join("/", names);
        }

        /// <summary>
        /// Handles the next segment from the given page: "..", a page of its own with no current
        /// page, else by the kind of the current page.
        /// </summary>
        protected async Task ProcessNavigation(Page currentPage, Queue<string> segments, INavigationParameters parameters, bool? useModalNavigation, bool animated)
        {
            if (segments.Count == 0)
            {
                return;
            }

            string nextSegment = segments.Dequeue();

            if (nextSegment == GoBackSegment)
            {
                await ProcessNavigationForGoBackSegments(currentPage, segments, parameters, useModalNavigation, animated);
                return;
            }

            switch (currentPage)
            {
                case null:
                    await ProcessNavigationForRootPage(nextSegment, segments, parameters, useModalNavigation, animated);
                    break;
                case NavigationPage navigationPage:
                    await ProcessNavigationForNavigationPage(navigationPage, nextSegment, segments, parameters, useModalNavigation, animated);
                    break;
                case MasterDetailPage masterDetailPage:
                    await ProcessNavigationForMasterDetailPage(masterDetailPage, nextSegment, segments, parameters, useModalNavigation, animated);
                    break;
                default:
                    await ProcessNavigationForContentPage(currentPage, nextSegment, segments, parameters, useModalNavigation, animated);
                    break;
            }
        }

        /// <summary>
        /// Inside a NavigationPage (and not modal) the pages are pushed there; otherwise the page
        /// is pushed modally once the rest of the URI has been built on it.
        /// </summary>
        protected virtual async Task ProcessNavigationForContentPage(Page currentPage, string nextSegment, Queue<string> segments, INavigationParameters parameters, bool? useModalNavigation, bool animated)
        {
            if (useModalNavigation != true && PageUtilities.GetParentNavigationPage(currentPage) != null)
            {
                await UseReverseNavigation(currentPage, nextSegment, segments, parameters, useModalNavigation, animated);
                return;
            }

            Page nextPage = CreatePageFromSegment(nextSegment);
            await ProcessNavigation(nextPage, segments, parameters, useModalNavigation, animated);
            await DoNavigateAction(currentPage, nextSegment, nextPage, parameters, () => DoPush(currentPage, nextPage, useModalNavigation, animated, false));
        }

        /// <summary>
        /// Puts the next segment and the page segments after it onto the NavigationPage that
        /// holds the current page: the last one is pushed (the one seen), the others are inserted
        /// beneath it in URI order. Any segment left is handled from the last page.
        /// </summary>
        protected Task UseReverseNavigation(Page currentPage, string nextSegment, Queue<string> segments, INavigationParameters parameters, bool? useModalNavigation, bool animated)
        {
            return PushPages(currentPage, PageUtilities.GetParentNavigationPage(currentPage), nextSegment, segments, parameters, useModalNavigation, animated);
        }

        /// <summary>
        /// Builds the page registered under the segment's name; the container supplies its
        /// dependencies and its view model is wired unless the page turned that off.
        /// </summary>
        protected Page CreatePageFromSegment(string segment)
        {
            string name = UriParsingHelper.GetSegmentName(segment);
            Type pageType = PageNavigationRegistry.GetPageType(name)
                ?? throw new KeyNotFoundException($"No page is registered for navigation under the name '{name}'.");

            var page = (Page)container.Resolve(pageType);
            if (ViewModelLocator.GetAutowireViewModel(page) == null)
            {
                ViewModelLocator.SetAutowireViewModel(page, true);
            }

            pageBehaviorFactory.ApplyPageBehaviors(page);
            return page;
        }

        /// <summary>
        /// Asks the page being left, runs the action, selects a tab named by "selectedTab", then
        /// tells the page left and the page reached. The parameters are the segment's query
        /// values followed by the given ones.
        /// </summary>
        protected async Task DoNavigateAction(Page fromPage, string toSegment, Page toPage, INavigationParameters parameters, Func<Task> navigationAction)
        {
            INavigationParameters segmentParameters = UriParsingHelper.GetSegmentParameters(toSegment, parameters);

            if (fromPage != null && !await PageUtilities.CanNavigateAsync(fromPage, segmentParameters))
            {
                throw new Exception(NavigationRefusedMessage);
            }

            await navigationAction();

            if (toPage is TabbedPage tabbedPage && segmentParameters["selectedTab"] is string selectedTab)
            {
                tabbedPage.CurrentPage = tabbedPage.Children
                    .FirstOrDefault(tab => PageNavigationRegistry.GetPageNavigationName(tab.GetType()) == selectedTab)
                    ?? tabbedPage.CurrentPage;
            }

            if (fromPage != null)
            {
                PageUtilities.OnNavigatedFrom(fromPage, segmentParameters);
            }

            PageUtilities.OnNavigatedTo(toPage, segmentParameters);
        }

        /// <summary>
        /// insertBeforeLast puts the page beneath the last page of the current page's
        /// NavigationPage. Otherwise the page is pushed onto that NavigationPage, or modally when
        /// asked to or when there is none.
        /// </summary>
        protected async Task DoPush(Page currentPage, Page page, bool? useModalNavigation, bool animated, bool insertBeforeLast)
        {
            NavigationPage navigationPage = currentPage as NavigationPage ?? PageUtilities.GetParentNavigationPage(currentPage);

            if (insertBeforeLast)
            {
                navigationPage.Navigation.InsertPageBefore(page, navigationPage.CurrentPage);
                return;
            }

            if (useModalNavigation == true || navigationPage == null)
            {
                await applicationProvider.MainPage.Navigation.PushModalAsync(page, animated);
            }
            else
            {
                await navigationPage.PushAsync(page, animated);
            }
        }

        /// <summary>
        /// The page of this service, else the page shown on top of the app.
        /// </summary>
        private Page GetCurrentPage()
        {
            if (Page != null)
            {
                return Page;
            }

            Page mainPage = applicationProvider.MainPage;
            return PageUtilities.GetActivePage(mainPage?.Navigation.ModalStack.LastOrDefault() ?? mainPage);
        }

        /// <summary>
        /// The new page (with the rest of the URI built on it) becomes the main page; the old main
        /// page and its modal pages are destroyed.
        /// </summary>
        private async Task ProcessNavigationForRootPage(string nextSegment, Queue<string> segments, INavigationParameters parameters, bool? useModalNavigation, bool animated)
        {
            Page nextPage = CreatePageFromSegment(nextSegment);
            await ProcessNavigation(nextPage, segments, parameters, useModalNavigation, animated);

            Page oldMainPage = applicationProvider.MainPage;
            var oldModalPages = new List<Page>();
            await DoNavigateAction(oldMainPage, nextSegment, nextPage, parameters, async () =>
            {
                while (oldMainPage != null && oldMainPage.Navigation.ModalStack.Count > 0)
                {
                    oldModalPages.Add(await oldMainPage.Navigation.PopModalAsync(false));
                }

                applicationProvider.MainPage = nextPage;
            });

            foreach (Page oldModalPage in oldModalPages)
            {
                PageUtilities.DestroyPage(oldModalPage);
            }

            if (oldMainPage != null)
            {
                PageUtilities.DestroyPage(oldMainPage);
            }
        }

        /// <summary>
        /// The pages of the segments replace the whole stack of the NavigationPage.
        /// </summary>
        private async Task ProcessNavigationForNavigationPage(NavigationPage currentPage, string nextSegment, Queue<string> segments, INavigationParameters parameters, bool? useModalNavigation, bool animated)
        {
            List<Page> oldPages = currentPage.Navigation.NavigationStack.ToList();

            await PushPages(currentPage, currentPage, nextSegment, segments, parameters, useModalNavigation, animated);

            foreach (Page oldPage in oldPages)
            {
                currentPage.Navigation.RemovePage(oldPage);
                PageUtilities.DestroyPage(oldPage);
            }
        }

        /// <summary>
        /// A detail of the segment's type is kept and the rest of the URI goes on in it; another
        /// type replaces the detail, which is destroyed.
        /// </summary>
        private async Task ProcessNavigationForMasterDetailPage(MasterDetailPage currentPage, string nextSegment, Queue<string> segments, INavigationParameters parameters, bool? useModalNavigation, bool animated)
        {
            Page detail = currentPage.Detail;
            Type nextPageType = PageNavigationRegistry.GetPageType(UriParsingHelper.GetSegmentName(nextSegment));

            if (detail != null && detail.GetType() == nextPageType)
            {
                if (segments.Count > 0)
                {
                    await ProcessNavigation(detail, segments, parameters, useModalNavigation, animated);
                }
                else
                {
                    await DoNavigateAction(currentPage, nextSegment, detail, parameters, () => Task.CompletedTask);
                }

                return;
            }

            Page nextPage = CreatePageFromSegment(nextSegment);
            await ProcessNavigation(nextPage, segments, parameters, useModalNavigation, animated);
            await DoNavigateAction(currentPage, nextSegment, nextPage, parameters, () =>
            {
                currentPage.Detail = nextPage;
                return Task.CompletedTask;
            });

            if (detail != null)
            {
                PageUtilities.DestroyPage(detail);
            }
        }

        /// <summary>
        /// "../" (one per page): the pages of the rest of the URI are added to the current page's
        /// NavigationPage, then the current page and the pages below it that the ".." segments
        /// count are taken off and destroyed, e.g. "../../A" from [X, Y, Z] gives [X, A].
        /// </summary>
        private async Task ProcessNavigationForGoBackSegments(Page currentPage, Queue<string> segments, INavigationParameters parameters, bool? useModalNavigation, bool animated)
        {
            int count = 1;
            while (segments.Count > 0 && segments.Peek() == GoBackSegment)
            {
                segments.Dequeue();
                count++;
            }

            if (segments.Count == 0)
            {
                throw new NotSupportedException("A \"..\" segment must be followed by a page.");
            }

            Page stackPage = PageUtilities.GetPageInNavigationStack(currentPage);
            NavigationPage navigationPage = stackPage?.Parent as NavigationPage
                ?? throw new InvalidOperationException("A \"..\" segment needs a page inside a NavigationPage.");

            List<Page> stack = navigationPage.Navigation.NavigationStack.ToList();
            int firstRemoved = stack.IndexOf(stackPage) + 1 - count;
            if (firstRemoved < 0)
            {
                throw new InvalidOperationException("The URI goes back past the first page of the NavigationPage.");
            }

            List<Page> pagesToRemove = stack.Skip(firstRemoved).ToList();

            await ProcessNavigation(currentPage, segments, parameters, useModalNavigation, animated);

            foreach (Page page in pagesToRemove)
            {
                navigationPage.Navigation.RemovePage(page);
                PageUtilities.DestroyPage(page);
            }
        }

        private async Task PushPages(Page fromPage, NavigationPage navigationPage, string nextSegment, Queue<string> segments, INavigationParameters parameters, bool? useModalNavigation, bool animated)
        {
            var pages = new List<(string Segment, Page Page)> { (nextSegment, CreatePageFromSegment(nextSegment)) };
            while (segments.Count > 0 && IsStackPageSegment(segments.Peek()))
            {
                string segment = segments.Dequeue();
                pages.Add((segment, CreatePageFromSegment(segment)));
            }

            (string topSegment, Page topPage) = pages[pages.Count - 1];
            await DoNavigateAction(fromPage, topSegment, topPage, parameters, () => DoPush(navigationPage, topPage, false, animated, false));

            foreach ((string segment, Page page) in pages.Take(pages.Count - 1))
            {
                await DoNavigateAction(null, segment, page, parameters, () => DoPush(topPage, page, false, false, true));
            }

            await ProcessNavigation(topPage, segments, parameters, useModalNavigation, animated);
        }

        /// <summary>
        /// A registered page that goes into a navigation stack: not a NavigationPage or
        /// MasterDetailPage.
        /// </summary>
        private static bool IsStackPageSegment(string segment)
        {
            Type pageType = segment == GoBackSegment ? null : PageNavigationRegistry.GetPageType(UriParsingHelper.GetSegmentName(segment));
            return pageType != null
                && !typeof(NavigationPage).IsAssignableFrom(pageType)
                && !typeof(MasterDetailPage).IsAssignableFrom(pageType);
        }
    }
}
