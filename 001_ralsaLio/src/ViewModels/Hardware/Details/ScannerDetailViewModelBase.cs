/*
 * Base for scanner detail pages, typed by the scanner model and the event to publish. On
 * initialization it copies the scanner that ScannerFromCache returns, and the page edits that
 * copy. Saving writes the copy through IScannerService<TScanner>, publishes TScannerChangedEvent,
 * shows a notification and navigates back.
 */
using System.Threading.Tasks;
using ralsaLio.Api.Services;
using ralsaLio.Events;
using ralsaLio.Models.Scanners;
using ralsaLio.Navigation;
using ralsaLio.Providers;
using ralsaLio.Services;
using ralsaLio.Services.Scanner;
using ralsaLio.ViewModels.BaseViewModels;
using ralsaLio.ViewModels.Interfaces;
using Newtonsoft.Json;
using Prism.Events;
using Prism.Navigation;
using Xamarin.Forms;
using IApplicationService = ralsaLio.Services.IApplicationService;

namespace ralsaLio.ViewModels.Hardware.Details
{
    public abstract class ScannerDetailViewModelBase<TScanner, TScannerChangedEvent> : EditableViewModelBase, IViewModelWithNavigationService
        where TScanner : IScanner
        where TScannerChangedEvent : PubSubEvent, new()
    {
        public abstract TScanner Scanner { get; set; }
        protected abstract System.Func<TScanner> ScannerFromCache { get; }

        private ScannerCache scannerCache;

        public INavigationService NavigationService { get; }
        protected ScannerCache ScannerCache => scannerCache ?? (scannerCache = ContainerProvider.Resolve<ScannerCache>());
        public bool IsEditable => !ContainerProvider.Resolve<IReadOnlyUserService>().IsReadOnlyUser;

        protected ScannerDetailViewModelBase(INavigationService navigationService)
        {
            NavigationService = navigationService;
        }

        protected override Task ExecuteInitializeViewModel()
        {
            // The JSON round trip gives a separate object, so edits do not touch the cached
            // scanner until they are saved. Only members that JSON serializes are carried over.
            Scanner = JsonConvert.DeserializeObject<TScanner>(JsonConvert.SerializeObject(ScannerFromCache()));
            return Task.CompletedTask;
        }

        public override async Task ExecuteSaveViewModelState()
        {
            using (DoWithBusyAction())
            {
                DependencyService.Get<IApplicationService>().DismissKeyboard();
                // An unchanged form skips the database write and the event, but the "settings
                // saved" notification and navigation back still happen.
                if (IsFormDirty)
                {
                    ContainerProvider.Resolve<IScannerService<TScanner>>().UpdateScannerInDatabase(Scanner);

                    EventSystem.Publish<TScannerChangedEvent>();
                }

                DependencyService.Get<IDialogService>().ShowNotification(Resources.Strings.SettingsWasSaved);

                await NavigationService.NavigateBackAsync();
            }
        }

        protected override bool CanExecuteSaveViewModelState()
        {
            return IsEditable &&
                   base.CanExecuteSaveViewModelState();
        }

        protected override async Task ExecuteCancelEdit()
        {
            // Runs the base cancel logic before leaving the page.
            await base.ExecuteCancelEdit();
            await NavigationService.NavigateBackAsync();
        }
    }
}
