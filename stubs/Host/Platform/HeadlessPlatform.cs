// Stands in for what Xamarin.Forms' Forms.Init and the Android platform set up on the phone:
// Device.PlatformServices, Device.Info, the idiom, the system resources, the properties store, the
// dialog popups and the page lifecycle (appearing and disappearing as pages come on and off screen).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Host.Platform
{
    public static class HeadlessPlatform
    {
        private static List<Page> appearedPages = new List<Page>();

        private static readonly ConditionalWeakTable<NavigationPage, object> pushWatchedPages = new ConditionalWeakTable<NavigationPage, object>();

        private static List<TaskCompletionSource<bool>> pushesComing = new List<TaskCompletionSource<bool>>();

        /// <summary>
        /// The phone's page transition of a push.
        /// </summary>
        private static readonly TimeSpan PushTransition = TimeSpan.FromMilliseconds(300);

        public static MainLoop Loop { get; private set; }

        public static HeadlessPlatformServices Services { get; private set; }

        public static DialogHost Dialogs { get; private set; }

        public static string DataDir { get; private set; }

        /// <summary>
        /// Short messages for the user (the phone's snackbars and toasts); the screen shows each once.
        /// </summary>
        public static ConcurrentQueue<string> Notifications { get; } = new ConcurrentQueue<string>();

        /// <summary>
        /// Sets up the platform over the data folder (created if missing) and makes the calling thread
        /// the main thread. Called again (by the next test), it starts over with a new loop, no open
        /// dialogs and no current application.
        /// </summary>
        public static void Init(string dataDir)
        {
            DataDir = Path.GetFullPath(dataDir);
            Directory.CreateDirectory(DataDir);
            // The app's private storage on the phone: what is kept under the local application data
            // folder (account store, logs) lands in the data folder.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataDir);

            Loop = new MainLoop();
            Loop.Attach();
            Loop.AfterBatch = SyncPageLifecycle;

            Services = new HeadlessPlatformServices(Loop, DataDir);
            Services.Notified += Notify;
            Device.PlatformServices = Services;
            Device.Info = new HeadlessDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            Device.SetFlags(new[] { "UseLegacyRenderers" });

            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            DependencyService.RegisterSingleton<IDeserializer>(new PropertiesDeserializer(Path.Combine(DataDir, ".isolated-storage")));

            if (Dialogs == null)
            {
                Dialogs = new DialogHost();
            }

            Dialogs.Clear();
            while (Notifications.TryDequeue(out _))
            {
            }

            appearedPages = new List<Page>();
            pushesComing = new List<TaskCompletionSource<bool>>();
            Application.Current = null;
        }

        public static void Notify(string text)
        {
            Notifications.Enqueue(text);
        }

        /// <summary>
        /// The pages on screen, from the root (the top modal page, or the main page) down to the
        /// page the user sees; a flyout page's menu counts when <paramref name="withClosedFlyout"/>
        /// or while it is open.
        /// </summary>
        public static List<Page> VisiblePages(bool withClosedFlyout)
        {
            List<Page> pages = new List<Page>();
            Page root = Application.Current?.MainPage;
            if (root == null)
            {
                return pages;
            }

            Page modal = root.Navigation.ModalStack.LastOrDefault();
            AddChain(modal ?? root, pages, withClosedFlyout);
            return pages;
        }

        private static void AddChain(Page page, List<Page> pages, bool withClosedFlyout)
        {
            while (page != null)
            {
                pages.Add(page);
                // MasterDetailPage is a FlyoutPage too.
                if (page is FlyoutPage flyoutPage)
                {
                    if (flyoutPage.Flyout != null && (withClosedFlyout || flyoutPage.IsPresented))
                    {
                        pages.Add(flyoutPage.Flyout);
                    }

                    page = flyoutPage.Detail;
                }
                else if (page is IPageContainer<Page> container)
                {
                    page = container.CurrentPage;
                }
                else
                {
                    page = null;
                }
            }
        }

        /// <summary>
        /// What the page renderers do as pages come on and off screen: a page on screen is platform
        /// enabled (its alerts go out from then on); pages that left get SendDisappearing (deepest
        /// first), pages that came get SendAppearing; pushes whose page came end.
        /// </summary>
        private static void SyncPageLifecycle()
        {
            List<Page> now = VisiblePages(true);
            foreach (Page page in now)
            {
                page.IsPlatformEnabled = true;
            }

            List<Page> before = appearedPages;
            appearedPages = now;
            foreach (Page page in Enumerable.Reverse(before).Where(p => !now.Contains(p)))
            {
                page.SendDisappearing();
            }

            foreach (Page page in now.Where(p => !before.Contains(p)))
            {
                page.SendAppearing();
            }

            // A push ends as the navigation renderer's transition does on the phone: the page is on
            // screen, and the transition's time has passed. What is awaited after it (the
            // navigation's OnNavigatedTo) comes after the page's Appearing and what that started.
            List<TaskCompletionSource<bool>> pushesOnScreen = pushesComing;
            pushesComing = new List<TaskCompletionSource<bool>>();
            foreach (TaskCompletionSource<bool> push in pushesOnScreen)
            {
                Loop.StartTimer(PushTransition, () =>
                {
                    push.TrySetResult(true);
                    return false;
                });
            }

            foreach (NavigationPage navigationPage in now.OfType<NavigationPage>())
            {
                if (!pushWatchedPages.TryGetValue(navigationPage, out _))
                {
                    pushWatchedPages.Add(navigationPage, null);
                    ((INavigationPageController)navigationPage).PushRequested += (sender, e) =>
                    {
                        TaskCompletionSource<bool> push = new TaskCompletionSource<bool>();
                        pushesComing.Add(push);
                        e.Task = push.Task;
                    };
                }
            }
        }
    }
}
