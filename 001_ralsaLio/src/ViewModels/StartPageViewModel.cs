/*
 * Runs the app's startup sequence when the start page is shown. OnNavigatedTo creates two progress
 * reporters that feed the bindable BusyMessage and ProgressMessage texts, sets up the start-page
 * agenda opener, and then awaits StartApp. StartApp initializes the global database and migrates
 * from single-unit to multi-unit storage. It then checks the active company unit, initializes the
 * installation and device ids, and opens either the init page or the company. Exceptions thrown
 * inside StartApp are logged and shown in an error dialog.
 */
using Prism.Navigation;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using ralsaLio.MultiUnitSupport;
using ralsaLio.MultiUnitSupport.Results;
using ralsaLio.Services.OpenAgendaService;
using ralsaLio.Providers;
using ralsaLio.Database.Services;
using ralsaLio.Database;
using ralsaLio.Models.GlobalDatabase.Tables;
using Xamarin.Forms;
using ralsaLio.Services;
using ralsaLio.Utils;
using ralsaLio.Navigation;
using ralsaLio.ViewModels.BaseViewModels;
using ralsaLio.Services.DeviceId;
using ralsaLio.Resources;

namespace ralsaLio.ViewModels
{
    public class StartPageViewModel : ViewModelBase
    {
        private INavigationService NavigationService { get; }
        /// <summary>
        /// This is assigned in OnNavigatedTo before StartApp runs, and OpenInitPage and OpenCompany
        /// both rely on it being set.
        /// </summary>
        private IStartPageOpenAgendaService StartPageOpenAgendaService { get; set; }

        public string BusyMessage { get; set; }
        public IProgress<string> BusyMessageProgress { get; set; }
        public string ProgressMessage { get; set; }
        public IProgress<string> ProgressMessageProgress { get; set; }

        public StartPageViewModel(INavigationService navigationService)
        {
            NavigationService = navigationService;
        }

        private async Task StartApp()
        {
            try
            {
                // A failed database initialization ends startup here without a dialog from this
                // class.
                if (!await InitializeGlobalDatabase())
                {
                    return;
                }

                if (!await MigrateToMultiUnitApp())
                {
                    return;
                }

                CompanyUnit activeCompanyUnit = ContainerProvider.Resolve<IActiveCompanyUnitCache>().ActiveCompanyUnit;
                if (activeCompanyUnit != null)
                {
                    CompanyUnitIntegrityCheckResult companyUnitCheckResult
                        = await ContainerProvider.Resolve<ICompanyUnitIntegrity>().Check(activeCompanyUnit);
                    // A unit that fails the check is reported, marked inactive, and cleared
                    // locally. Startup then continues and falls through to the init page instead
                    // of stopping.
                    if (!companyUnitCheckResult.Success)
                    {
                        await DependencyService.Get<IDialogService>().ShowDialogAsync(
                            Strings.Error,
                            Strings.UnableToOpenCompanyUnit + " " + companyUnitCheckResult.ErrorMessage,
                            Strings.Ok,
                            null);
                        await ContainerProvider.Resolve<ICompanyUnitUpdater>().SetAsInactive(activeCompanyUnit);
                        activeCompanyUnit = null;
                    }
                }

                // The ids are initialized on both branches, after the integrity check and before
                // any page opens.
                await InstallationIdCache.Initialize();
                await ContainerProvider.Resolve<IPhDeviceIdService>().Initialize();

                if (activeCompanyUnit == null)
                {
                    await OpenInitPage();
                    return;
                }

                await OpenCompany();
            }
            catch (Exception exception)
            {
                // Only a dialog follows, so after an exception no page is opened from here.
                ExceptionService.LogException(exception);
                await DependencyService.Get<IDialogService>()
                    .ShowDialogAsync(Strings.Error, exception.Message, Strings.Ok, null);
            }
        }

        private async Task<bool> InitializeGlobalDatabase()
        {
            IDatabaseInitializationService<IGlobalDatabase> service
                = ContainerProvider.Resolve<IDatabaseInitializationService<IGlobalDatabase>>();
            // The reporters are handed over before InitializeDatabase so that its status texts
            // reach the start page.
            service.InitializeService(BusyMessageProgress, ProgressMessageProgress);

            DatabaseInitializationResult result1 = await service.InitializeDatabase();
            return result1.Success;
        }

        private async Task<bool> MigrateToMultiUnitApp()
        {
            MultiUnitAppMigrationResult result2
                = await ContainerProvider.Resolve<IMultiUnitAppMigrationService>().MigrateAppFromSingleUnitToMultiUnit();
            if (!result2.Success)
            {
                // If the result carries no exception, the dialog is shown with a null message.
                await DependencyService.Get<IDialogService>().ShowDialogAsync(
                    Strings.Error,
                    result2.Exception?.Message,
                    Strings.Ok,
                    null);

                // The application is closed after the user dismisses the dialog. Returning false
                // also stops StartApp.
                DependencyService.Get<IApplicationService>().Close();
                return false;
            }

            return true;
        }

        /// <summary>
        /// The null argument means the init page is opened with no parameters.
        /// </summary>
        private Task OpenInitPage()
            => ((IOpenAgendaService)StartPageOpenAgendaService).OpenAgenda(
                ContainerProvider.Resolve<IInitPageProvider>().GetInitPageName(), null);

        private async Task OpenCompany()
        {
            ICompanyInitializer companyInitializer = ContainerProvider.Resolve<ICompanyInitializer>();
            companyInitializer.Initialize(
                NavigationService,
                StartPageOpenAgendaService,
                BusyMessageProgress,
                ProgressMessageProgress);
            OpenCompanyResult result = await companyInitializer.OpenCompany();
            // Only the exception is inspected, so an open with no exception finishes silently.
            if (result.Exception != null)
            {
                await DependencyService.Get<IDialogService>()
                    .ShowDialogAsync(Strings.Error, result.Exception.Message, Strings.Ok, null);
            }
        }

        /// <summary>
        /// There is nothing to prepare here because startup is driven from OnNavigatedTo.
        /// </summary>
        protected override Task ExecuteInitializeViewModel()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Because this is async void, navigation does not wait for startup to finish.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            // Progress<string> captures the current synchronization context when it is created.
            // Reports therefore run there, where each updates the text and raises PropertyChanged
            // for binding.
            BusyMessageProgress = new Progress<string>(
                delegate(string s)
            {
                BusyMessage = s;
                RaisePropertyChanged("BusyMessage");
            });
            ProgressMessageProgress = new Progress<string>(
                delegate(string s)
            {
                ProgressMessage = s;
                RaisePropertyChanged("ProgressMessage");
            });
            IStartPageOpenAgendaService startPageOpenAgendaService
                = ContainerProvider.Resolve<IStartPageOpenAgendaService>();
            startPageOpenAgendaService.Initialize(NavigationService, BusyMessageProgress);
            // The service is stored only after Initialize has given it the navigation service and
            // the busy reporter.
            StartPageOpenAgendaService = startPageOpenAgendaService;
            await StartApp();
        }
    }
}
