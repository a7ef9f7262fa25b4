/*
 * Base for startup pages that open a company unit. ExecuteOpenCompany checks the unit's integrity,
 * marks it active, then sets up the open-agenda service and the company initializer with the
 * navigation service and two progress reporters before opening the company. The reporters write to
 * BusyMessage and ProgressMessage, so the page can show progress from the opening steps. An
 * integrity failure or an exception in the open result appears in an error dialog instead of
 * opening.
 */
using ralsaLio.Resources;
using ralsaLio.Services;
using ralsaLio.Providers;
using System;
using System.Threading.Tasks;
using ralsaLio.Utils;
using ralsaLio.ViewModels.BaseViewModels;
using ralsaLio.ViewModels.Interfaces;
using Prism.Navigation;
using Xamarin.Forms;
using ralsaLio.Models.GlobalDatabase.Tables;
using ralsaLio.MultiUnitSupport;
using ralsaLio.MultiUnitSupport.Results;
using ralsaLio.Services.OpenAgendaService;

namespace ralsaLio.ViewModels.InitPages
{
    public abstract class InitPageViewModelBase : ViewModelWithBusyFlagSupportBase, IViewModelWithNavigationService
    {
        private IProgress<string> busyMessageProgress;
        private IProgress<string> progressMessageProgress;
        private string progressMessage;

        public abstract string HeaderSyncImageSource { get; }
        /// <summary>
        /// Progress&lt;T&gt; captures the synchronization context that is current when it is first
        /// created, so later reports run their handler on that context.
        /// </summary>
        protected IProgress<string> BusyMessageProgress => busyMessageProgress ??= new Progress<string>(s => BusyMessage = s);
        protected IProgress<string> ProgressMessageProgress => progressMessageProgress ??= new Progress<string>(s => ProgressMessage = s);
        public INavigationService NavigationService { get; }

        public string ProgressMessage
        {
            get => progressMessage;
            set
            {
                if (progressMessage == value)
                    return;

                progressMessage = value;
                RaisePropertyChanged();
            }
        }

        protected InitPageViewModelBase(INavigationService navigationService) =>
            NavigationService = navigationService;

        protected async Task ExecuteOpenCompany(CompanyUnit companyUnit)
        {
            // A null unit does nothing.
            if (companyUnit == null)
                return;

            // The busy state covers the whole sequence, including the dialogs.
            using var doWithBusyAction = DoWithBusyAction();

            await TryExecute(async () =>
            {
                CompanyUnitIntegrityCheckResult companyUnitIntegrityCheckResult = await ContainerProvider.Resolve<ICompanyUnitIntegrity>().Check(companyUnit);

                // A failed check ends here, before the unit becomes active.
                if (companyUnitIntegrityCheckResult.Success == false)
                {
                    await DependencyService.Get<IDialogService>().ShowDialogAsync(
                        Strings.Error,
                        $"{Strings.UnableToOpenCompanyUnit} {companyUnitIntegrityCheckResult.ErrorMessage}",
                        Strings.Ok);

                    return;
                }

                // The unit is made active before the initializer opens it.
                await ContainerProvider.Resolve<ICompanyUnitUpdater>().SetAsActive(companyUnit);

                IInitPageOpenAgendaService openAgendaService = ContainerProvider.Resolve<IInitPageOpenAgendaService>();
                // The agenda service must be initialized first because it is passed into the
                // company initializer.
                openAgendaService.Initialize(NavigationService, BusyMessageProgress);
                ICompanyInitializer companyInitializer = ContainerProvider.Resolve<ICompanyInitializer>();
                companyInitializer.Initialize(NavigationService, openAgendaService, BusyMessageProgress, ProgressMessageProgress);
                OpenCompanyResult openCompanyResult = await companyInitializer.OpenCompany();

                // Errors come back in the result object and are shown to the user.
                if (openCompanyResult.Exception != null)
                {
                    await DependencyService.Get<IDialogService>().ShowDialogAsync(
                        Strings.Error,
                        openCompanyResult.Exception.Message,
                        Strings.Ok);
                }
            });
        }
    }
}
