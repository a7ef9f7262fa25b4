using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prism.Behaviors;
using Prism.Common;
using Prism.Ioc;
using Prism.Navigation;
using Prism.Unity;
using ralsaLio.Tests.Stubs.ViewModels;
using ralsaLio.Tests.Stubs.Views;
using Unity;
using Xamarin.Forms;
using Xunit;

namespace ralsaLio.Tests.Stubs
{
    [Collection(HeadlessForms.Collection)]
    public class NavigationTests
    {
        private readonly TestApp app;

        public NavigationTests()
        {
            HeadlessForms.Initialize();
            app = new TestApp();
        }

        [Fact]
        public async Task AbsoluteUriBuildsThePagesAndPassesQueryAndParametersToOnNavigatedTo()
        {
            INavigationResult result = await app.Navigation.NavigateAsync(
                "/RootTestPage/MenuTestPage/FirstTestPage?id=7", new NavigationParameters { { "x", 1 } });

            Assert.True(result.Success, result.Exception?.ToString());
            var root = Assert.IsType<RootTestPage>(Application.Current.MainPage);
            var menu = Assert.IsType<MenuTestPage>(root.Detail);
            TestPageViewModel first = ViewModelOf(menu.CurrentPage);
            Assert.IsType<FirstTestPageViewModel>(first);
            Assert.Equal("7", first.LastParameters["id"]);
            Assert.Equal(1, first.LastParameters["x"]);
            Assert.Equal("/RootTestPage/MenuTestPage/FirstTestPage", first.NavigationService.GetNavigationUriPath());
        }

        [Fact]
        public async Task RelativeUrisPushAndReplacePagesAndGoBackReachesThePageBelow()
        {
            MenuTestPage menu = await OpenMenuWithFirstPage();
            TestPageViewModel first = ViewModelOf(menu.CurrentPage);

            await first.NavigationService.NavigateAsync("SecondTestPage/ThirdTestPage");
            Assert.Equal(new[] { "First", "Second", "Third" }, StackOf(menu));
            Assert.Equal(1, first.NavigatedFromCount);
            TestPageViewModel second = ViewModelOf(menu.Navigation.NavigationStack[1]);
            TestPageViewModel third = ViewModelOf(menu.CurrentPage);
            Assert.Equal("/RootTestPage/MenuTestPage/FirstTestPage/SecondTestPage/ThirdTestPage", third.NavigationService.GetNavigationUriPath());

            INavigationResult replaced = await third.NavigationService.NavigateAsync("../../SecondTestPage");
            Assert.True(replaced.Success, replaced.Exception?.ToString());
            Assert.Equal(new[] { "First", "Second" }, StackOf(menu));
            Assert.True(second.IsDestroyed && third.IsDestroyed);

            TestPageViewModel newSecond = ViewModelOf(menu.CurrentPage);
            INavigationResult back = await newSecond.NavigationService.GoBackAsync(new NavigationParameters { { "back", true } });
            Assert.True(back.Success, back.Exception?.ToString());
            Assert.Equal(new[] { "First" }, StackOf(menu));
            Assert.Equal(true, first.LastParameters["back"]);
            Assert.True(newSecond.IsDestroyed);
        }

        [Fact]
        public async Task RefusedConfirmationKeepsThePageAndEndsWithTheRefusalMessage()
        {
            MenuTestPage menu = await OpenMenuWithFirstPage();
            TestPageViewModel first = ViewModelOf(menu.CurrentPage);
            first.AllowsLeaving = false;

            INavigationResult result = await first.NavigationService.NavigateAsync("SecondTestPage");

            Assert.False(result.Success);
            Assert.Equal("IConfirmNavigation returned false", result.Exception.Message);
            Assert.Equal(new[] { "First" }, StackOf(menu));
            Assert.Equal(0, first.NavigatedFromCount);
        }

        private async Task<MenuTestPage> OpenMenuWithFirstPage()
        {
            INavigationResult result = await app.Navigation.NavigateAsync("/RootTestPage/MenuTestPage/FirstTestPage");
            Assert.True(result.Success, result.Exception?.ToString());
            return (MenuTestPage)((RootTestPage)Application.Current.MainPage).Detail;
        }

        private static TestPageViewModel ViewModelOf(Page page) => (TestPageViewModel)page.BindingContext;

        private static IEnumerable<string> StackOf(NavigationPage navigationPage) =>
            navigationPage.Navigation.NavigationStack.Select(p => p.GetType().Name.Replace("TestPage", string.Empty)).ToList();

        private class TestApp : PrismApplication
        {
            public TestApp()
                : base(null)
            {
            }

            public INavigationService Navigation => NavigationService;

            protected override IContainerExtension CreateContainerExtension() => new UnityContainerExtension(new UnityContainer());

            protected override void RegisterRequiredTypes(IContainerRegistry containerRegistry)
            {
                containerRegistry.RegisterSingleton<IApplicationProvider, ApplicationProvider>();
                containerRegistry.RegisterSingleton<IPageBehaviorFactory, PageBehaviorFactory>();
                containerRegistry.Register(typeof(INavigationService), typeof(PageNavigationService), "PageNavigationService");
            }

            protected override void RegisterTypes(IContainerRegistry containerRegistry)
            {
                foreach (var pageType in new[] { typeof(RootTestPage), typeof(MenuTestPage), typeof(FirstTestPage), typeof(SecondTestPage), typeof(ThirdTestPage) })
                {
                    containerRegistry.RegisterForNavigation(pageType, pageType.Name);
                }
            }

            protected override void OnInitialized()
            {
            }
        }
    }
}

namespace ralsaLio.Tests.Stubs.Views
{
    public class RootTestPage : MasterDetailPage
    {
        public RootTestPage()
        {
            Master = new ContentPage { Title = "Menu" };
        }
    }

    public class MenuTestPage : NavigationPage
    {
    }

    public class FirstTestPage : ContentPage
    {
    }

    public class SecondTestPage : ContentPage
    {
    }

    public class ThirdTestPage : ContentPage
    {
    }
}

namespace ralsaLio.Tests.Stubs.ViewModels
{
    public abstract class TestPageViewModel : INavigatedAware, IDestructible, IConfirmNavigationAsync
    {
        protected TestPageViewModel(INavigationService navigationService)
        {
            NavigationService = navigationService;
        }

        public INavigationService NavigationService { get; }

        public INavigationParameters LastParameters { get; private set; }

        public int NavigatedFromCount { get; private set; }

        public bool IsDestroyed { get; private set; }

        public bool AllowsLeaving { get; set; } = true;

        public void OnNavigatedFrom(INavigationParameters parameters) => NavigatedFromCount++;

        public void OnNavigatedTo(INavigationParameters parameters) => LastParameters = parameters;

        public void Destroy() => IsDestroyed = true;

        public Task<bool> CanNavigateAsync(INavigationParameters parameters) => Task.FromResult(AllowsLeaving);
    }

    public class FirstTestPageViewModel : TestPageViewModel
    {
        public FirstTestPageViewModel(INavigationService navigationService) : base(navigationService)
        {
        }
    }

    public class SecondTestPageViewModel : TestPageViewModel
    {
        public SecondTestPageViewModel(INavigationService navigationService) : base(navigationService)
        {
        }
    }

    public class ThirdTestPageViewModel : TestPageViewModel
    {
        public ThirdTestPageViewModel(INavigationService navigationService) : base(navigationService)
        {
        }
    }
}
