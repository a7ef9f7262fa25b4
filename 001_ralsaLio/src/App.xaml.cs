/*
 * Bootstraps a Prism Xamarin.Forms app on a Unity container. It registers core and navigation
 * services, then sets up mapping, the camera and device info, and navigates to the start page.
 * OnInitialized awaits a completion source that RegisterTypes completes, so it does not finish
 * until type registration has run. OnStart starts App Center analytics and crash reporting and
 * turns USB printer attach and detach events into notifications. The static OpenLoginPage logs out
 * and navigates to the login page on the main thread.
 */
using System.Threading.Tasks;
using ralsaLio.Api.Services;
using ralsaLio.AppCenter;
using ralsaLio.Events;
using ralsaLio.Navigation;
using ralsaLio.Providers;
using ralsaLio.Services;
using ralsaLio.Utils;
using ralsaLio.Views;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Prism;
using Prism.Behaviors;
using Prism.Common;
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Navigation;
using Prism.Services;
using System.Threading.Tasks;
using Prism.AppModel;
using ralsaLio.Resources;
using Velsara;
using Velsara.Print.Models;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Internals;
using TypeConverter = Xamarin.Forms.TypeConverter;
using Prism.Unity;
using ILogger = Prism.Logging.ILogger;

namespace ralsaLio
{
    public partial class App : PrismApplication
    {
        public override IDispatcher Dispatcher
        {
            // Falls back to a custom dispatcher when the base has none, so this getter never
            // returns null.
            get { return base.Dispatcher ?? new CustomFallbackDispatcher(); }
        }

        /// <summary>
        /// Completed by RegisterTypes and awaited at the end of OnInitialized.
        /// </summary>
        private readonly TaskCompletionSource<object> registerTypesCompletionSource =
            new TaskCompletionSource<object>();

        public App(IPlatformInitializer platformInitializer)
            : base(platformInitializer)
        { }

        public static async Task OpenLoginPage()
        {
            // Logout runs before the page check, so the session is cleared even when the login
            // page is already showing.
            await ContainerProvider.Resolve<IMphLogoutService>().Logout();

            if (Current.MainPage is LoginPage)
                return;

            // Navigation is marshalled to the main thread because callers may be on a background
            // thread; the target is prefixed with "/" as an absolute path.
            await MainThread.InvokeOnMainThreadAsync(async () =>
                await ((App)Current).GetNavigationService().NavigateToAsync("/" + nameof(LoginPage)));
        }

        /// <summary>
        /// Lets the static OpenLoginPage reach the protected NavigationService through Current cast
        /// to App.
        /// </summary>
        private INavigationService GetNavigationService()
        {
            return NavigationService;
        }

        protected override void OnStart()
        {
            base.OnStart();
            Microsoft.AppCenter.AppCenter.Start(AppCenterHelper.GetFormsSecret(), typeof(Analytics), typeof(Crashes));
            ObserveUsbPrinters();
        }

        protected override async void OnInitialized()
        {
            InitializeComponent();
            MapperProvider.Initialize();

            // Camera setup is awaited before device info and navigation run.
            await DependencyService.Get<ICameraService>().Initialize();
            
            Utils.DeviceInfo.Initialize();

            // Whenever a start-package URI is reported invalid, an error dialog with an OK button
            // is shown.
            EventSystem.Subscribe<StartPackageInvalidUriEvent>(async () =>
            {
                await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Error,
                    Strings.PackageNotDownloaded, Strings.Ok, null);
            });

            await NavigationService.NavigateToAsync(nameof(StartPage));

            await registerTypesCompletionSource.Task;
        }

        protected override void RegisterRequiredTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterSingleton<IApplicationProvider, ApplicationProvider>();
            containerRegistry.RegisterSingleton<IApplicationStore, ApplicationStore>();
            containerRegistry.RegisterSingleton<IEventAggregator, EventAggregator>();
            containerRegistry.RegisterSingleton<IPageDialogService, PageDialogService>();
            containerRegistry.RegisterSingleton<Prism.Services.Dialogs.IDialogService, Prism.Services.Dialogs.DialogService>();
            containerRegistry.RegisterSingleton<IDeviceService, DeviceService>();
            containerRegistry.RegisterSingleton<IPageBehaviorFactory, PageBehaviorFactory>();
            containerRegistry.RegisterSingleton<IModuleCatalog, ModuleCatalog>();
            containerRegistry.RegisterSingleton<IModuleManager, ModuleManager>();
            containerRegistry.RegisterSingleton<IModuleInitializer, ModuleInitializer>();
            // Registered both as a scoped service and under the name "PageNavigationService", so
            // lookups by type and by that name both yield this implementation.
            containerRegistry.RegisterScoped<INavigationService, MkPageNavigationService>();
            containerRegistry.Register(typeof(INavigationService), typeof(MkPageNavigationService), "PageNavigationService");
        }

        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {                      
            containerRegistry.RegisterNavigations(GetType().Assembly);
            containerRegistry.RegisterDialogs();
            // TrySetResult does not throw if this method runs more than once.
            registerTypesCompletionSource.TrySetResult(null);
        }

        protected override void OnPropertyChanging(string propertyName = null)
        {
            base.OnPropertyChanging(propertyName);

            // During the change, Current.MainPage is still the outgoing page, so that page is the
            // one cleared.
            if (propertyName == nameof(MainPage) && Current.MainPage is IClearInstance view)
            {
                view.ClearInstance();
            }
        }

        protected override IContainerExtension CreateContainerExtension()
        {
            // Wraps the container held by ContainerProvider, so the static Resolve in
            // OpenLoginPage sees the same registrations.
            return new UnityContainerExtension(ContainerProvider.Container);
        }

        private void ObserveUsbPrinters()
        {
            // The PrinterInfo payload supplies the printer name that is formatted into the
            // notification text.
            EventSystem.Subscribe<UsbPrinterAttachedEvent, PrinterInfo>(sender =>
            {
                DependencyService.Get<IDialogService>().ShowNotification(string.Format(Strings.UsbPrinterAttached,
                    sender.PrinterName));
            });

            EventSystem.Subscribe<UsbPrinterDetachedEvent, PrinterInfo>(sender =>
            {
                DependencyService.Get<IDialogService>().ShowNotification(string.Format(Strings.UsbPrinterDetached,
                    sender.PrinterName));
            });
        }
    }
}
