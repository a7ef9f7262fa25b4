/*
 * Implements the server-side licence steps for the non-Mph sync type: it downloads and parses a
 * licence over a request built from Company and Settings, and it shows the licence dialogs through
 * the platform dialog service. Several paths end in ShowOrderDialog, which offers OK or Order and
 * opens the shop in a browser when Order is chosen. Its bool result flows back to the callers, and
 * RestoreLicenseService turns it directly into its directive. The version check compares the
 * running app version against the RequiredAppVersion carried by the downloaded result.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using ralsaLio.License.LicenceResult;
using ralsaLio.Models;
using ralsaLio.Providers;
using Xamarin.Forms;

namespace ralsaLio.License.ServerDependentServices
{
    public class InternalServerDependentLicenceService : ServerDependentLicenceServiceBase<InternalLicenceResult>
    {
        /// <summary>
        /// Always reads true and silently discards assignments, so the licence services' attempts
        /// to set it have no visible effect for this implementation.
        /// </summary>
        public override bool TurnOffRecordCountLimitsCheck { get => true; set { } }

        public InternalServerDependentLicenceService(Company company, Settings settings) : base(company, settings)
        {
        }

        /// <summary>
        /// The customer label falls back in order: IdentificationNumber first, then
        /// TaxIdentificationNumber, then CustomerId. For example, an empty identification number
        /// with a tax number set produces the tax-number text.
        /// </summary>
        public override async Task<bool> ShowValidLicenceNotFoundDialog()
        {
            string customer = String.Format(Resources.Strings.CustomerIdValue, Company.CustomerId);

            if (!String.IsNullOrEmpty(Company.IdentificationNumber))
            {
                customer = String.Format(Resources.Strings.IdentificationNumberValue, Company.IdentificationNumber);
            }
            else if (!String.IsNullOrEmpty(Company.TaxIdentificationNumber))
            {
                customer = String.Format(Resources.Strings.TaxIdentificationNumberValue, Company.TaxIdentificationNumber);
            }

            string message = String.Format(Resources.Strings.LicenseNotFound, customer);

            return await ShowOrderDialog(message);
        }

        /// <summary>
        /// A cancel button text is passed only when showCancelButton is true; the on-start flow
        /// passes false and the restore flow passes true, so only restore lets the user answer
        /// Cancel.
        /// </summary>
        public override Task<bool> ShowOutdatedLastLicenceCheckDialog(bool showCancelButton)
        {
            return DependencyService.Get<ralsaLio.Services.IDialogService>().ShowDialogAsync(
                Resources.Strings.LicenseVerification,
                Resources.Strings.OutdatedLastLicenseCheck,
                Resources.Strings.Ok,
                showCancelButton ? Resources.Strings.Cancel : null);
        }

        public override void ShowAlmostOutdatedLastLicenceCheckNotification(int remainingDays)
        {
            DependencyService.Get<ralsaLio.Services.IDialogService>().ShowNotification(String.Format(Resources.Strings.AlmostOutdatedLastLicenseCheck, remainingDays));
        }

        public override async Task ProcessLicenceAlmostExpired(int remainingDays)
        {
            // The dialog result is awaited but discarded, so choosing OK or Order here does not
            // change how the licence check continues.
            string message = Resources.Strings.LicenseAlmostExpired + Environment.NewLine + Environment.NewLine +
                String.Format(ralsaLio.Resources.Strings.LicenseRemainingDays, remainingDays);

            await ShowOrderDialog(message);
        }

        /// <summary>
        /// Returns true when OK was chosen and false when Order was chosen; the browser is opened
        /// before returning in the Order case.
        /// </summary>
        private async Task<bool> ShowOrderDialog(string message)
        {
            bool result = await DependencyService.Get<ralsaLio.Services.IDialogService>().ShowReversedDialog(
                ralsaLio.Resources.Strings.LicenseVerification,
                message,
                ralsaLio.Resources.Strings.Ok,
                ralsaLio.Resources.Strings.Order);

            // if "Order" button was clicked
            if (!result)
            {
                // Opens the order page in the browser. The result of TryOpenBrowser is not
                // inspected, and the dialog result is returned either way.
                await ContainerProvider.Resolve<ralsaLio.Services.Browser.IBrowserService>().TryOpenBrowser("https://shop.vendor.example/zc/login.aspx?returnurl=%2fzc%2feshopservis.aspx&utm_source=app&utm_medium=program&utm_term=licence&utm_content=objednavka&utm_campaign=ralsalio");
            }

            return result;
        }

        protected override async Task<InternalLicenceResult> DownloadLicenceFromServer(CancellationToken cancellationToken)
        {
            LicenseServerRequest request = new LicenseServerRequest(new LicenseXmlRequest(Company, Settings));
            // ConfigureAwait(false) lets parsing continue off the caller's context, so anything
            // after this must not assume the UI thread.
            LicenseResponse response = new LicenseResponse(await request.GetResponse(cancellationToken).ConfigureAwait(false));

            InternalLicenceResult l = response.GetLicenseResult();

            return l;
        }

        public override async Task ProcessInvalidAppVersion()
        {
            await DependencyService.Get<ralsaLio.Services.IDialogService>().ShowDialogAsync(
                Resources.Strings.Error, string.Format(Resources.Strings.InvalidProgramVersion, Utils.AppInfo.Instance.Name, LicenceResult.RequiredAppVersion), Resources.Strings.Ok, null);
            // The app is closed only after the user dismisses the error dialog, because the dialog
            // task is awaited first.
            DependencyService.Get<ralsaLio.Services.IApplicationService>().Close();
        }

        public override bool IsAppVersionValid()
        {
            // A version string that cannot be parsed counts as valid. Otherwise a lower current
            // version fails: for example, 1.2.0 against a required 1.3 returns false.
            if (Version.TryParse(Utils.AppInfo.Instance.Version, out Version currentVersion)
                && currentVersion < LicenceResult.RequiredAppVersion)
            {
                return false;
            }

            return true;
        }
    }
}
