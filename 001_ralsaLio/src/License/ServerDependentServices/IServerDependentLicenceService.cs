/*
 * Contract for a licence service that downloads a licence result asynchronously, exposes it
 * read-only, and offers dialogs, notifications and flags around licence and app-version checks.
 */
using ralsaLio.License.LicenceResult;
using System.Threading.Tasks;

namespace ralsaLio.License.ServerDependentServices
{
    public interface IServerDependentLicenceService
    {
        bool UnlockLicenceProtectedAgendas { get; set; }
        bool TurnOffRecordCountLimitsCheck { get; set; }
        Task DownloadLicenceFromServerAndSetResult();
        /// <summary>
        /// Has no setter in this contract, so callers can read the result but never assign it.
        /// </summary>
        LicenceResultBase LicenceResult { get; }
        Task ProcessInvalidAppVersion();
        bool IsAppVersionValid();
        Task<bool> ShowValidLicenceNotFoundDialog();
        Task<bool> ShowOutdatedLastLicenceCheckDialog(bool showCancelButton);
        void ShowAlmostOutdatedLastLicenceCheckNotification(int remainingDays);
        Task ProcessLicenceAlmostExpired(int remainingDays);
        void SetLicenceResultToCompany(Models.Company company);
        void SetLicenceCache();
    }
}
