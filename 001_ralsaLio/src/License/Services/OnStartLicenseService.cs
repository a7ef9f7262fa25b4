/*
 * Completes the on-start licence check. Each outcome hook sets flags on the server-dependent
 * service, may persist the check and show a dialog, and then completes the directive through the
 * factory. Valid, ignored and almost-outdated outcomes yield a true candidate with agendas
 * unlocked and record-count checks off. Every failure outcome yields a false candidate after its
 * dialog is dismissed. Failed server states still save the check, so the company record reflects
 * the latest server verdict.
 */
using System.Threading.Tasks;
using ralsaLio.Api;
using ralsaLio.Database;
using ralsaLio.Database.Providers.ConnectionProviders;
using ralsaLio.License.ProgramFlowDirectives;
using ralsaLio.Models;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase;
using ralsaLio.Resources;

namespace ralsaLio.License.Services
{
    public class OnStartLicenseService : LicenseServiceBase<OnStartLicenceProgramFlowDirective>
    {
        public OnStartLicenseService(Company company, Settings settings) : base(company, settings)
        {
        }

        /// <summary>
        /// The dialog is awaited before completing, so callers awaiting the directive resume only
        /// after the user dismisses it.
        /// </summary>
        protected override async Task ProcessNullLastLicenseCheck()
        {
            await ServerDependentLicenceService.ShowOutdatedLastLicenceCheckDialog(false);
            LicenceCheckCompletionSource
                .TrySetResult(GetDirective(new OnStartLicenceProgramFlowDirective(false)));
        }

        protected override async Task ProcessAlmostOutdatedLastLicenseCheck(int remainingDays)
        {
            // These flags are set before the directive completes, and
            // GetLicenceProgramFlowDirective copies them into the licence cache right after.
            ServerDependentLicenceService.UnlockLicenceProtectedAgendas = true;
            ServerDependentLicenceService.TurnOffRecordCountLimitsCheck = true;

            ServerDependentLicenceService.ShowAlmostOutdatedLastLicenceCheckNotification(remainingDays);

            LicenceCheckCompletionSource
                .TrySetResult(GetDirective(new OnStartLicenceProgramFlowDirective(true)));
        }

        protected override async Task ProcessOutdatedLastLicenseCheck()
        {
            await ServerDependentLicenceService.ShowOutdatedLastLicenceCheckDialog(false);
            LicenceCheckCompletionSource
                .TrySetResult(GetDirective(new OnStartLicenceProgramFlowDirective(false)));
        }

        protected override void ProcessLicenseValid()
        {
            ServerDependentLicenceService.UnlockLicenceProtectedAgendas = true;
            ServerDependentLicenceService.TurnOffRecordCountLimitsCheck = true;

            // Persists before completing, so the saved company and the ActiveCompanyChangedEvent
            // come before callers resume.
            SaveLicenseCheck();

            LicenceCheckCompletionSource
                .TrySetResult(GetDirective(new OnStartLicenceProgramFlowDirective(true)));
        }

        /// <summary>
        /// The save happens before the dialog. It is a no-op when reached from the cached-data
        /// expiry path, because CanSave is still false there.
        /// </summary>
        protected override async Task ProcessIcoInvalid()
        {
            SaveLicenseCheck();

            await ServerDependentLicenceService.ShowValidLicenceNotFoundDialog();
            LicenceCheckCompletionSource
                .TrySetResult(GetDirective(new OnStartLicenceProgramFlowDirective(false)));
        }

        protected override async Task ProcessDicInvalid()
        {
            SaveLicenseCheck();

            await ServerDependentLicenceService.ShowValidLicenceNotFoundDialog();
            LicenceCheckCompletionSource
                .TrySetResult(GetDirective(new OnStartLicenceProgramFlowDirective(false)));
        }

        protected override async Task ProcessCustomerNotFound()
        {
            SaveLicenseCheck();

            await ServerDependentLicenceService.ShowValidLicenceNotFoundDialog();
            LicenceCheckCompletionSource
                .TrySetResult(GetDirective(new OnStartLicenceProgramFlowDirective(false)));
        }

        protected override async Task ProcessLicenseNotFound()
        {
            SaveLicenseCheck();

            await ServerDependentLicenceService.ShowValidLicenceNotFoundDialog();
            LicenceCheckCompletionSource
                .TrySetResult(GetDirective(new OnStartLicenceProgramFlowDirective(false)));
        }

        protected override async Task ProcessLicenseExpired()
        {
            SaveLicenseCheck();

            await ServerDependentLicenceService.ShowValidLicenceNotFoundDialog();
            LicenceCheckCompletionSource
                .TrySetResult(GetDirective(new OnStartLicenceProgramFlowDirective(false)));
        }

        protected override async Task ProcessIcoInvalidLicenceValid()
        {
            SaveLicenseCheck();

            await ServerDependentLicenceService.ShowValidLicenceNotFoundDialog();
            LicenceCheckCompletionSource
                .TrySetResult(GetDirective(new OnStartLicenceProgramFlowDirective(false)));
        }

        /// <summary>
        /// Also reached when a stored check is recent and the licence is not expired, so that path
        /// unlocks like a valid licence.
        /// </summary>
        protected override void ProcessIgnoredLicenseResult()
        {
            ServerDependentLicenceService.UnlockLicenceProtectedAgendas = true;
            ServerDependentLicenceService.TurnOffRecordCountLimitsCheck = true;

            LicenceCheckCompletionSource
                .TrySetResult(GetDirective(new OnStartLicenceProgramFlowDirective(true)));
        }

        protected override async Task ProcessUnauthenticatedException(UnauthenticatedException ue)
        {
            await ue.ShowException();
            // The directive is completed before the login page opens, so callers waiting on it are
            // not held up by navigation.
            LicenceCheckCompletionSource.TrySetResult(GetDirective(new OnStartLicenceProgramFlowDirective(false)));
            await App.OpenLoginPage();
        }

        protected override async Task ProcessInvalidAppVersion()
        {
            await base.ProcessInvalidAppVersion();
            // Completes with false after the base hook has shown the error and requested the app
            // close. A later hook call in the same check cannot override this.
            LicenceCheckCompletionSource.TrySetResult(GetDirective(new OnStartLicenceProgramFlowDirective(false)));
        }

        private void SaveLicenseCheck()
        {
            // Saves the service's own Company over the company database's shared connection.
            SaveLicenseCheck(Company, ContainerProvider.Resolve<ISingletonConnectionProvider<ICompanyDatabase>>().GetConnection());
        }
    }
}
