using ralsaLio.Api;
using ralsaLio.Api.Services.ApiServices.Interfaces;
using ralsaLio.License.LicenceResult;
using ralsaLio.Models;
using ralsaLio.Providers;
using System;
using System.Threading;
using System.Threading.Tasks;
using ralsaLio.Utils;
using ralsaLio.Services;
using ralsaLio.Resources;
using ralsaLio.Xml;
using ralsaLio.Exceptions;

namespace ralsaLio.License.ServerDependentServices
{
    /// <summary>
    /// The class responsible for finding out the functionality constraints based on the licence.
    /// </summary>
    public class MphServerDependentLicenceService : ServerDependentLicenceServiceBase<MphLicenceResult>
    {
        #region  Properties & Fields - Public

        /// <summary>
        /// Gets or sets a value indicating whether the agendas which are protected by licence are unlocked.
        /// </summary>
        /// <value>
        /// <c>true</c> if agendas are unlocked; otherwise, <c>false</c>.
        /// </value>
        public override bool UnlockLicenceProtectedAgendas { get => true; set { } }

        #endregion

        #region Properties - Protected

        #endregion

        #region Construtors

        /// <summary>
        /// Initializes a new instance of the <see cref="MphServerDependentLicenceService"/> class.
        /// </summary>
        /// <param name="company">The company.</param>
        /// <param name="settings">The settings.</param>
        public MphServerDependentLicenceService(Company company, Settings settings) : base(company, settings)
        {
        }

        #endregion

        #region Methods - Public

        /// <summary>
        /// Processes the invalid application version.
        /// </summary>
        /// <returns></returns>
        /// <exception cref="NotSupportedException">Cannot process invalid Mapi version.</exception>
        public override Task ProcessInvalidAppVersion() => throw new NotSupportedException();

        /// <summary>
        /// Determines whether version is valid for application.
        /// </summary>
        public override bool IsAppVersionValid() => true;

        /// <summary>
        /// Shows the valid licence not found dialog.
        /// </summary>
        public override Task<bool> ShowValidLicenceNotFoundDialog() => Task.FromResult(true);

        /// <summary>
        /// Shows the outdated last licence check dialog.
        /// </summary>
        /// <param name="showCancelButton">if set to <c>true</c> shows cancel button].</param>
        /// <returns></returns>
        public override Task<bool> ShowOutdatedLastLicenceCheckDialog(bool showCancelButton) => Task.FromResult(true);

        /// <summary>
        /// Shows the almost outdated last licence check notification.
        /// </summary>
        /// <returns></returns>
        public override void ShowAlmostOutdatedLastLicenceCheckNotification(int remainingDays)
        {
        }

        /// <summary>
        /// Processes the licence almost expired.
        /// </summary>
        /// <returns></returns>
        public override Task ProcessLicenceAlmostExpired(int remainingDays) => Task.CompletedTask;

        /// <summary>
        /// Sets the licence result to company.
        /// </summary>
        /// <param name="company">The company.</param>
        public override void SetLicenceResultToCompany(Company company)
        {
            // The base call must run first: it writes the shared licence fields and the licence
            // hash, and the MPH-specific fields are added on top without touching the hash.
            base.SetLicenceResultToCompany(company);

            // Mph-specific properties:

            company.MphVariant = LicenceResult.MphVariant;
            // Throws NullReferenceException when LicenceResult is null, which happens after a
            // download that timed out.
            company.LicenceOrigin = LicenceResult.LicenceOrigin;
        }

        #endregion

        #region Methods - Protected        

        #region Licence

        /// <summary>
        /// Gets the licence from MPH by calling the APIs.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        protected override async Task<MphLicenceResult> DownloadLicenceFromServer(CancellationToken cancellationToken)
        {
            // GetLicenceFromMph catches everything except UnauthenticatedException, so failures
            // arrive here as a response with IsValid false and a Description, not as an exception.
            MphLicenseResponse mphLicenceResponse = await GetLicenceFromMph(cancellationToken).ConfigureAwait(false);

            // Null only if the company API service returns null; it is mapped to the generic
            // "server not responding" message.
            if (mphLicenceResponse == null)
            {
                throw new LicenseException(Strings.LicenceServerNotResponding);
            }

            // Any invalid response becomes a LicenseException, so callers never receive a result
            // for an invalid licence from this method. The server or error text is preferred, with
            // the generic message as the fallback.
            if (!mphLicenceResponse.IsValid)
            {
                throw new LicenseException(mphLicenceResponse.Description ?? Strings.LicenceServerNotResponding);
            }

            // ValidTo and ServerTime may be null; SetLicenceResultToCompany copies them through as
            // they are.
            return new MphLicenceResult
            {
                State = mphLicenceResponse.LicenceState,
                Description = mphLicenceResponse.Description,
                ServerTime = mphLicenceResponse.ServerTime,
                ValidTo = mphLicenceResponse.ValidTo,
                MphVariant = mphLicenceResponse.MphVariant,
                LicenceOrigin = mphLicenceResponse.LicenceOrigin,
            };
        }

        /// <summary>
        /// Sets the licence cache - some licence info values are stored in this global static cache, because there is no dependency injection available.
        /// </summary>
        public override void SetLicenceCache()
        {
            // With no result (timeout or not yet downloaded) the previous flag value is kept
            // instead of being reset.
            if (LicenceResult != null)
            {
                // Record-count limits are switched off only while the licence is valid, for
                // example State == LicenceValid gives true and any other state gives false.
                TurnOffRecordCountLimitsCheck = LicenceResult.State == LicenceState.LicenceValid;
            }
            // Runs after the flag is set, because the base method copies
            // TurnOffRecordCountLimitsCheck into the static cache.
            base.SetLicenceCache();
        }

        /// <summary>
        /// Gets the licence from MPH.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns></returns>
        /// <exception cref="UnauthenticatedException">
        /// </exception>
        private async Task<MphLicenseResponse> GetLicenceFromMph(CancellationToken cancellationToken)
        {
            // Starts as invalid so that every early return or caught failure reports "not valid"
            // unless the server says otherwise.
            MphLicenseResponse mphLicenseResponse = new MphLicenseResponse { IsValid = false, ValidTo = null };

            try
            {
                var authService = ContainerProvider.Resolve<IApiAuthenticationService>();

                // Logs in only when there is no session already, so a valid session is reused.
                var isAuthenticated = await authService.GetIsAuthenticated(cancellationToken)
                    .ConfigureAwait(false);

                if (!isAuthenticated)
                {
                    var synchronizationInfo = await SynchronizationHelper.GetSynchronizationInfoAsync().ConfigureAwait(false);

                    var login = await authService.Login(synchronizationInfo.MphUserName, synchronizationInfo.MphPassword, cancellationToken)
                        .ConfigureAwait(false);

                    if (!login.Successful)
                    {
                        // Bad credentials and a required second factor are rethrown so the caller
                        // can ask the user to log in. Other login failures become an invalid
                        // response with a description.
                        if (login.UserDoesNotExistOrPasswordIsWrong || login.TwoFactorAuthenticationRequired)
                            throw new UnauthenticatedException(login.Message);
                        else
                        {
                            mphLicenseResponse.Description = ApiStrings.CannotLogin + Environment.NewLine +
                                MphSynchronizationHelper.GetExtendedApiError(login.Message);

                            return mphLicenseResponse;
                        }
                    }
                }

                var companyApiService = ContainerProvider.Resolve<ICompanyApiService>();
                // The pre-filled response object is passed in, and the returned instance replaces
                // it.
                mphLicenseResponse = await companyApiService.GetCompanyLicence(mphLicenseResponse, cancellationToken)
                    .ConfigureAwait(false);

                // Identity fields are copied only when the company has no Id yet, so an existing
                // company's identifiers are never overwritten.
                if (Company.Id == Guid.Empty)
                {
                    Company.CustomerId = mphLicenseResponse.CustomerId;
                    Company.IdentificationNumber = mphLicenseResponse.IdentificationNumber;
                }
            }
            catch (UnauthenticatedException)
            {
                // Rethrown on purpose so it is not turned into an invalid-licence response by the
                // general catch below.
                throw;
            }
            catch (Exception e)
            {
                // Any other failure, network errors included, is logged and reported as an invalid
                // licence whose description carries the exception message.
                ExceptionService.LogException(e);
                var description = string.Format(Strings.UnsuccessfullLicenseCheck, e.Message);

                mphLicenseResponse.Description = description;
            }
            return mphLicenseResponse;
        }


        #endregion Licence

        #endregion
    }
}
