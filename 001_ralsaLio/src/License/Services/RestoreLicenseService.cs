/*
 * Handles the licence check during a restore, completing a RestoreLicenceProgramFlowDirective
 * directly rather than through the directive factory. Failure states and an outdated or missing
 * last check show a dialog, and the user's OK answer becomes the directive's value. Nothing is
 * persisted here, because no hook calls SaveLicenseCheck. Valid, ignored and almost-outdated
 * outcomes unlock agendas and complete with true.
 */
using System.Threading.Tasks;
using ralsaLio.Api;
using ralsaLio.License.ProgramFlowDirectives;
using ralsaLio.Models;

namespace ralsaLio.License.Services
{
    public class RestoreLicenseService : LicenseServiceBase<RestoreLicenceProgramFlowDirective>
    {
        public RestoreLicenseService(Company company, Settings settings) : base(company, settings)
        {
        }

        /// <summary>
        /// Unlike the base implementation, this does not call SetLicenceCache after the directive
        /// arrives; the caller must call SetLicenceCache itself if it needs the cache updated.
        /// </summary>
        public override async Task<RestoreLicenceProgramFlowDirective> GetLicenceProgramFlowDirective()
        {
            return await LicenceCheckCompletionSource.Task;
        }

        /// <summary>
        /// Shows the dialog with a cancel button, so the user's choice decides whether the restore
        /// proceeds.
        /// </summary>
        protected override async Task ProcessNullLastLicenseCheck()
        {
            await ShowOutdatedLicenseCheck();
        }

        protected override async Task ProcessAlmostOutdatedLastLicenseCheck(int remainingDays)
        {
            ServerDependentLicenceService.UnlockLicenceProtectedAgendas = true;
            ServerDependentLicenceService.TurnOffRecordCountLimitsCheck = true;

            ServerDependentLicenceService.ShowAlmostOutdatedLastLicenceCheckNotification(remainingDays);

            // Completes without awaiting anything, because the notification call is synchronous.
            LicenceCheckCompletionSource
                .TrySetResult(new RestoreLicenceProgramFlowDirective(true));
        }

        protected override async Task ProcessOutdatedLastLicenseCheck()
        {
            await ShowOutdatedLicenseCheck();
        }

        protected override void ProcessLicenseValid()
        {
            ServerDependentLicenceService.UnlockLicenceProtectedAgendas = true;
            ServerDependentLicenceService.TurnOffRecordCountLimitsCheck = true;

            LicenceCheckCompletionSource
                .TrySetResult(new RestoreLicenceProgramFlowDirective(true));
        }

        /// <summary>
        /// Each server failure state shares the order dialog, so choosing OK gives a true directive
        /// and choosing Order gives false after opening the browser.
        /// </summary>
        protected override async Task ProcessIcoInvalid()
        {
            await ResolveOrderDialog();
        }

        protected override async Task ProcessDicInvalid()
        {
            await ResolveOrderDialog();
        }

        protected override async Task ProcessCustomerNotFound()
        {
            await ResolveOrderDialog();
        }

        protected override async Task ProcessLicenseNotFound()
        {
            await ResolveOrderDialog();
        }

        protected override async Task ProcessLicenseExpired()
        {
            await ResolveOrderDialog();
        }

        protected override async Task ProcessIcoInvalidLicenceValid()
        {
            await ResolveOrderDialog();
        }

        protected override void ProcessIgnoredLicenseResult()
        {
            ServerDependentLicenceService.UnlockLicenceProtectedAgendas = true;
            ServerDependentLicenceService.TurnOffRecordCountLimitsCheck = true;
            
            LicenceCheckCompletionSource
                .TrySetResult(new RestoreLicenceProgramFlowDirective(true));
        }

        /// <summary>
        /// Unlike the on-start flow, no login page is opened; the directive just completes with
        /// false after the error is shown.
        /// </summary>
        protected override async Task ProcessUnauthenticatedException(UnauthenticatedException ue)
        {
            await ue.ShowException();

            LicenceCheckCompletionSource
                .TrySetResult(new RestoreLicenceProgramFlowDirective(false));
        }

        protected override async Task ProcessInvalidAppVersion()
        {
            await base.ProcessInvalidAppVersion();

            // False is set after the app-close request. A later ResolveLicenseResult in the same
            // check cannot change it, because TrySetResult keeps the first value.
            LicenceCheckCompletionSource
                .TrySetResult(new RestoreLicenceProgramFlowDirective(false));
        }

        private async Task ResolveOrderDialog()
        {
            bool orderResult = await ServerDependentLicenceService.ShowValidLicenceNotFoundDialog();

            LicenceCheckCompletionSource
                .TrySetResult(new RestoreLicenceProgramFlowDirective(orderResult));
        }

        private async Task ShowOutdatedLicenseCheck()
        {
            bool result = await ServerDependentLicenceService.ShowOutdatedLastLicenceCheckDialog(true);

            // True means the user chose OK and false means Cancel, because
            // ShowOutdatedLastLicenceCheckDialog is called with the cancel button enabled.
            LicenceCheckCompletionSource
                .TrySetResult(new RestoreLicenceProgramFlowDirective(result));
        }
    }
}
