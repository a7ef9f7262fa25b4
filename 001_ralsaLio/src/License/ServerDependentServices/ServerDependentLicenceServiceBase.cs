using ralsaLio.License.LicenceResult;
using ralsaLio.Models;
using Velsara.Common.Extensions;
using ralsaLio.Utils;
using System.Threading;
using System.Threading.Tasks;

namespace ralsaLio.License.ServerDependentServices
{
    /// <summary>
    /// Downloads a licence result of type TLicenceResult under a time limit and pushes it into
    /// Company and the static LicenceCache. LicenceResult stays null when the download times out.
    /// </summary>
    public abstract class ServerDependentLicenceServiceBase<TLicenceResult> : IServerDependentLicenceService where TLicenceResult : LicenceResultBase
    {
        #region Properties & Fields - Protected

        /// <summary>
        /// Gets the company.
        /// </summary>
        /// <value>
        /// The company.
        /// </value>
        protected Company Company { get; }

        /// <summary>
        /// Gets the settings.
        /// </summary>
        /// <value>
        /// The settings.
        /// </value>
        protected Settings Settings { get; }

        /// <summary>
        /// Gets or sets the licence information.
        /// </summary>
        /// <value>
        /// The licence information.
        /// </value>
        protected TLicenceResult LicenceResult { get; set; }
        #endregion

        #region Properties & Fields - Public

        /// <summary>
        /// Gets or sets a value indicating whether the agendas which are protected by licence are unlocked.
        /// </summary>
        /// <value>
        /// <c>true</c> if agendas are unlocked; otherwise, <c>false</c>.
        /// </value>
        public virtual bool UnlockLicenceProtectedAgendas { get; set; }

        /// <summary>
        /// Copied into LicenceCache by SetLicenceCache; subclasses may set it from the downloaded
        /// result before that copy.
        /// </summary>
        public virtual bool TurnOffRecordCountLimitsCheck { get; set; }

        /// <summary>
        /// Exposes the typed result through the non-generic interface; it is null after a timeout.
        /// </summary>
        LicenceResultBase IServerDependentLicenceService.LicenceResult => LicenceResult;

        #endregion

        #region Construtors
        protected ServerDependentLicenceServiceBase(Company company, Settings settings)
        {
            Company = company;
            Settings = settings;
        }

        #endregion

        #region Methods - Public

        /// <summary>
        /// Downloads the licence from server and sets the result.
        /// </summary>
        public async Task DownloadLicenceFromServerAndSetResult()
        {
            // Cleared first, so a timeout leaves null and never a stale result from an earlier
            // check.
            LicenceResult = default;

            CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
            Task<TLicenceResult> getLicenseResultTask = DownloadLicenceFromServer(cancellationTokenSource.Token);
            // Sharing one token lets the final Cancel stop both the download and the delay,
            // whichever one is still running.
            Task timeoutTask = Task.Delay(10000, cancellationTokenSource.Token);

            var completedTask = await Task.WhenAny(getLicenseResultTask, timeoutTask).ConfigureAwait(false);
            // On timeout the download keeps running; its later result is dropped and LicenceResult
            // stays null.
            if (completedTask == timeoutTask)
            {
                // Download timed out after 10 sec
                // Ignore errors in the task, which could arrive in runtime after our request timeouts, to prevent app crash.
                _ = getLicenseResultTask.IgnoreErrorsUntilCompleted();
            }
            else
            {
                // Rethrows exceptions from the download, for example LicenseException, to the
                // caller; the Cancel below is then skipped.
                LicenceResult = await getLicenseResultTask.ConfigureAwait(false);
            }

            // Stops the unfinished delay after a successful download, or signals the abandoned
            // download after a timeout.
            cancellationTokenSource.Cancel();
        }


        /// <summary>
        /// Sets the license result to the company.
        /// </summary>
        /// <param name="company">The company.</param>
        public virtual void SetLicenceResultToCompany(Company company)
        {
            // LicenceResult must be non-null here; after a timed-out download this throws.
            company.LicenseValidTo = LicenceResult.ValidTo;
            // The last successful check is recorded only for a valid licence. Any other state
            // clears it to null.
            company.LastLicenseCheck = LicenceResult.State == LicenceState.LicenceValid ? LicenceResult.ServerTime : null;
            // The hash is computed after the fields above are set, so it reflects the new values.
            company.LicenseHash = company.GetLicenseHashAsString();
        }

        /// <summary>
        /// Sets the licence cache - some licence info values are stored in this global static cache, because there is no dependency injection available.
        /// </summary>
        public virtual void SetLicenceCache()
        {
            // Static cache read by code without dependency injection, for example ResolveLicence
            // for agenda access.
            LicenceCache.AreLicenceProtectedAgendasUnlocked = UnlockLicenceProtectedAgendas;
            LicenceCache.IsRecordCountLimitCheckTurnedOff = TurnOffRecordCountLimitsCheck;
        }

        /// <summary>
        /// Processes the invalid version of application.
        /// </summary>
        public abstract Task ProcessInvalidAppVersion();

        /// <summary>
        /// Determines whether version is valid for application.
        /// </summary>
        public abstract bool IsAppVersionValid();

        /// <summary>
        /// Shows the valid licence not found dialog.
        /// </summary>
        /// <returns></returns>
        public abstract Task<bool> ShowValidLicenceNotFoundDialog();

        /// <summary>
        /// Shows the outdated last licence check dialog.
        /// </summary>
        /// <returns></returns>
        public abstract Task<bool> ShowOutdatedLastLicenceCheckDialog(bool showCancelButton);

        /// <summary>
        /// Shows the almost outdated last licence check notification.
        /// </summary>
        /// <returns></returns>
        public abstract void ShowAlmostOutdatedLastLicenceCheckNotification(int remainingDays);

        /// <summary>
        /// Processes the licence almost expired.
        /// </summary>
        /// <returns></returns>
        public abstract Task ProcessLicenceAlmostExpired(int remainingDays);

        #endregion

        #region Methods - Protected

        /// <summary>
        /// Gets the license from server and sets LicenceResult.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns></returns>
        protected abstract Task<TLicenceResult> DownloadLicenceFromServer(CancellationToken cancellationToken);

        #endregion
    }
}
