/*
 * Runs one licence check and reduces its outcome to a program-flow directive that callers await.
 * CheckLicense asks the server-dependent service to download a result. When no result arrives, it
 * judges the stored Company data (hash, last check date, validity end). When a result arrives, it
 * switches on its State. Each branch calls an abstract Process* hook, and the subclasses complete
 * LicenceCheckCompletionSource from these hooks. Both the server-dependent service and the
 * directive factory are chosen by Settings.SyncType through container factories registered in the
 * constructor. SaveLicenseCheck persists only after a server result was actually evaluated.
 */
using System;
using System.Threading.Tasks;
using ralsaLio.Api;
using ralsaLio.AppCenter;
using ralsaLio.Constants;
using ralsaLio.Database.Connections;
using ralsaLio.Database.Providers.ConnectionProviders;
using ralsaLio.Events;
using ralsaLio.Exceptions;
using ralsaLio.License.ProgramFlowDirectives;
using ralsaLio.License.ProgramFlowDirectives.Factories;
using ralsaLio.License.ServerDependentServices;
using ralsaLio.Models;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase;
using ralsaLio.Services;
using ralsaLio.Utils.Attributes;
using Velsara.Common.Extensions;
using Unity;

namespace ralsaLio.License.Services
{
    /// <summary>
    /// Subclasses must complete LicenceCheckCompletionSource in every hook path they want callers
    /// to see finish. Otherwise GetLicenceProgramFlowDirective waits indefinitely.
    /// </summary>
    [IocRegisterIncludingInterfacesAsMultiInstance]
    public abstract class LicenseServiceBase<TProgramFlowDirective> where TProgramFlowDirective : ILicenceProgramFlowDirective
    {
        /// <summary>
        /// Completed once through TrySetResult. Later TrySetResult calls are ignored, so the first
        /// hook to set a directive decides the outcome.
        /// </summary>
        protected TaskCompletionSource<TProgramFlowDirective> LicenceCheckCompletionSource = new TaskCompletionSource<TProgramFlowDirective>();

        private ILicenceCalculationService licenceCalculationService;
        private IServerDependentLicenceService serverDependentLicenceService;
        private ILicenceProgramFlowDirectiveFactory<TProgramFlowDirective> programFlowDirectiveFactory;

        protected Company Company { get; }
        protected Settings Settings { get; }
        private bool CanSave { get; set; }
        /// <summary>
        /// Computed only when Company is non-null and otherwise stays false, which makes
        /// CanBeLicenseResultIgnored fall back to false.
        /// </summary>
        private bool IsLicenseHashValid { get; }

        /// <summary>
        /// Resolved from the container on first access and cached for the lifetime of this
        /// instance.
        /// </summary>
        private ILicenceCalculationService LicenceCalculationService =>
            licenceCalculationService ?? (licenceCalculationService = ContainerProvider.Resolve<ILicenceCalculationService>());

        protected IServerDependentLicenceService ServerDependentLicenceService =>
            serverDependentLicenceService ?? (serverDependentLicenceService = ContainerProvider.Resolve<IServerDependentLicenceService>());

        private ILicenceProgramFlowDirectiveFactory<TProgramFlowDirective> ProgramFlowDirectiveFactory =>
            programFlowDirectiveFactory ?? (programFlowDirectiveFactory = ContainerProvider.Resolve<ILicenceProgramFlowDirectiveFactory<TProgramFlowDirective>>());

        protected LicenseServiceBase(Company company, Settings settings)
        {
            Company = company;
            Settings = settings;

            // Registration must happen before the lazy properties are first read, because their
            // resolution uses these factories built over this instance's Company and Settings.
            RegisterFactories();

            // Stays false until ResolveLicenseResult processes a non-ignored server result. This
            // makes SaveLicenseCheck a no-op on the cached-data path.
            CanSave = false;

            if (Company != null)
            {
                IsLicenseHashValid = HashServiceHelper.CheckHashValidity(Company.LicenseHash, Company.GetLicenseHashInput);
            }
        }

        private void RegisterFactories()
        {
            // The cast is needed so both branches of the conditional share the interface type; the
            // Mph variant is used only for its sync type.
            ContainerProvider.Container.RegisterFactory<IServerDependentLicenceService>(_ =>
                  Settings?.SyncType == SyncTypeEnum.MPohoda
                ? new MphServerDependentLicenceService(Company, Settings)
                : (IServerDependentLicenceService) new InternalServerDependentLicenceService(Company, Settings));

            // Resolves the factory that matches the same sync-type choice, so directives are
            // shaped for the same server-dependent service.
            ContainerProvider.Container.RegisterFactory<ILicenceProgramFlowDirectiveFactory<TProgramFlowDirective>>(_ =>
            {
                if (Settings?.SyncType == SyncTypeEnum.MPohoda)
                {
                    return ContainerProvider.Resolve<IServerDependentLicenceProgramFlowDirectiveFactory<TProgramFlowDirective, MphServerDependentLicenceService>>();
                }
                return ContainerProvider.Resolve<IServerDependentLicenceProgramFlowDirectiveFactory<TProgramFlowDirective, InternalServerDependentLicenceService>>();
            });
        }

        public async Task CheckLicense()
        {
            // Reset before each check so that unlock flags from an earlier check do not carry over
            // while this one runs.
            LicenceCache.AreLicenceProtectedAgendasUnlocked = false;
            LicenceCache.IsRecordCountLimitCheckTurnedOff = false;

            try
            {
                await ServerDependentLicenceService.DownloadLicenceFromServerAndSetResult().ConfigureAwait(false);
            }
            catch (UnauthenticatedException ue)
            {
                // An authentication failure ends the check here. The hook is expected to complete
                // the directive, and neither result path runs.
                await ProcessUnauthenticatedException(ue);
                return;
            }
            catch (Exception ex)
            {
                // Other failures are only logged. The flow continues, and typically finds
                // LicenceResult null and falls to the cached-data path.
                ProcessException(ex);
            }

            if (ServerDependentLicenceService.LicenceResult == null)
            {
                await ResolveNullLicenseResult();
                return;
            }

            // App version requirement check
            if (!ServerDependentLicenceService.IsAppVersionValid())
            {
                // The invalid-version hook runs before ResolveLicenseResult. Because TrySetResult
                // keeps the first value, the subclasses' false directive set here wins over any
                // later branch.
                await ProcessInvalidAppVersion();
            }

            await ResolveLicenseResult(ServerDependentLicenceService.LicenceResult);
        }

        public virtual async Task<TProgramFlowDirective> GetLicenceProgramFlowDirective()
        {
            TProgramFlowDirective result = await LicenceCheckCompletionSource.Task;

            // Runs after the directive is known so the cache reflects the service state that the
            // hooks set.
            ServerDependentLicenceService.SetLicenceCache();

            return result;
        }

        public void SaveLicenseCheck(Company company, DatabaseConnection connection)
        {
            // False unless a server result was resolved and not ignored, so calls from the
            // cached-data path do nothing.
            if (!CanSave)
            {
                return;
            }

            ServerDependentLicenceService.SetLicenceResultToCompany(company);

            CompanyRepository companyRepository = new CompanyRepository(connection);
            companyRepository.InsertOrUpdate(company);

            // Published after the upsert so listeners read the saved licence data.
            EventSystem.Publish<ActiveCompanyChangedEvent>();
        }

        public void SetLicenceCache()
        {
            ServerDependentLicenceService.SetLicenceCache();
        }

        private void ProcessException(Exception e)
        {
            ExceptionService.LogException(e);
        }

        /// <summary>
        /// Without a server result, the decision rests on stored Company data. The checks run in
        /// this order: missing or untrusted last check, check older than 10 days, validity end
        /// passed, and then the warnings.
        /// </summary>
        private async Task ResolveNullLicenseResult()
        {
            // If Company or Settings is null, or the result may be ignored, the flow goes straight
            // to ProcessIgnoredLicenseResult.
            if (Company != null && Settings != null && !CanBeLicenseResultIgnored(Company, Settings))
            {
                // An invalid hash is treated like a missing last check, so tampered stored data
                // cannot pass the later date checks.
                if (!IsLicenseHashValid || !Company.LastLicenseCheck.HasValue)
                {
                    await ProcessNullLastLicenseCheck();
                    return;
                }

                if (IsLastSuccessfullLicenseCheckOutdated(Company.LastLicenseCheck.Value))
                {
                    await ProcessOutdatedLastLicenseCheck();
                    return;
                }

                if (IsLicenseExpired(Company.LicenseValidTo))
                {
                    await ProcessLicenseExpired();
                    return;
                }

                // This only warns and does not return, so the almost-outdated check still runs
                // afterwards.
                if (IsLicenseAlmostExpired(Company.LicenseValidTo, out int remainingDays))
                {
                    await ServerDependentLicenceService.ProcessLicenceAlmostExpired(remainingDays);
                }

                if (IsLastSuccessfullLicenseCheckAlmostOutdated(Company.LastLicenseCheck.Value, out remainingDays))
                {
                    // Returns only on this branch. A check that is neither outdated nor almost
                    // outdated falls through to ProcessIgnoredLicenseResult below.
                    await ProcessAlmostOutdatedLastLicenseCheck(remainingDays);
                    return;
                }
            }

            ProcessIgnoredLicenseResult();
        }

        protected abstract Task ProcessNullLastLicenseCheck();

        protected abstract Task ProcessAlmostOutdatedLastLicenseCheck(int remainingDays);

        protected abstract Task ProcessOutdatedLastLicenseCheck();

        protected abstract void ProcessLicenseValid();

        protected abstract Task ProcessIcoInvalid();

        protected abstract Task ProcessDicInvalid();

        protected abstract Task ProcessCustomerNotFound();

        protected abstract Task ProcessLicenseNotFound();

        protected abstract Task ProcessLicenseExpired();

        protected abstract Task ProcessIcoInvalidLicenceValid();

        protected abstract void ProcessIgnoredLicenseResult();

        protected abstract Task ProcessUnauthenticatedException(UnauthenticatedException ue);

        /// <summary>
        /// Virtual so that subclasses can complete their directive after the server-dependent
        /// dialog and app close have run.
        /// </summary>
        protected virtual async Task ProcessInvalidAppVersion()
        {
            await ServerDependentLicenceService.ProcessInvalidAppVersion();
        }

        private async Task ResolveLicenseResult(LicenceResult.LicenceResultBase licenseResult)
        {
            if (Company != null && Settings != null && !CanBeLicenseResultIgnored(Company, Settings))
            {
                // Set before any hook runs, so hooks that call SaveLicenseCheck persist this
                // server result.
                CanSave = true;

                switch (licenseResult.State)
                {
                    case LicenceState.LicenceValid:
                        // The warning is awaited before the valid hook, so any dialog it shows is
                        // dismissed before the directive is set.
                        if (IsLicenseAlmostExpired(licenseResult, out int remainingDays))
                        {
                            await ServerDependentLicenceService.ProcessLicenceAlmostExpired(remainingDays);
                        }

                        AppCenterEventService.InvokeEvent(AppCenterEvent.LicenseValid);
                        ProcessLicenseValid();
                        break;
                    case LicenceState.IcoInvalid:
                        AppCenterEventService.InvokeEvent(AppCenterEvent.IcoInvalid);
                        await ProcessIcoInvalid();
                        break;
                    case LicenceState.CustomerNotFound:
                        AppCenterEventService.InvokeEvent(AppCenterEvent.CustomerNotFound);
                        await ProcessCustomerNotFound();
                        break;
                    case LicenceState.LicenceNotFound:
                        AppCenterEventService.InvokeEvent(AppCenterEvent.LicenceNotFound);
                        await ProcessLicenseNotFound();
                        break;
                    case LicenceState.LicenceExpired:
                        AppCenterEventService.InvokeEvent(AppCenterEvent.LicenceExpired);
                        await ProcessLicenseExpired();
                        break;
                    case LicenceState.DicInvalid:
                        AppCenterEventService.InvokeEvent(AppCenterEvent.DicInvalid);
                        await ProcessDicInvalid();
                        break;
                    case LicenceState.IcoInvalidLicenceValid:
                        AppCenterEventService.InvokeEvent(AppCenterEvent.IcoInvalidLicenceValid);
                        await ProcessIcoInvalidLicenceValid();
                        break;
                    // An unrecognised state is logged and then handled as LicenceNotFound rather
                    // than left without a directive.
                    default:
                        ExceptionService.LogException(new EnumValueNotImplementedException<LicenceState>(licenseResult.State));
                        await ProcessLicenseNotFound();
                        break;
                }
            }
            else
            {
                ProcessIgnoredLicenseResult();
            }
        }

        /// <summary>
        /// Passes the subclass's candidate through the factory chosen by sync type, which may
        /// replace or adjust it.
        /// </summary>
        protected TProgramFlowDirective GetDirective(TProgramFlowDirective candidate)
        {
            return ProgramFlowDirectiveFactory.GetLicenceProgramFlowDirectiveFromDirectiveCandidate(candidate);
        }

        private bool CanBeLicenseResultIgnored(Company company, Settings settings)
        {
            // In the Beta build with the Mph sync type, results are always ignored, even before
            // the hash is checked.
            if (ApplicationVersion.GetVersion() == ApplicationVersionEnum.Beta && settings.SyncType == SyncTypeEnum.MPohoda)
            {
                return true;
            }
            else if (!IsLicenseHashValid)
            {
                return false;
            }

            // Otherwise results are ignored only for companies whose identification number is in
            // LicenceConstants.EnabledIdentificationNumbers.
            return company.IdentificationNumber.In(LicenceConstants.EnabledIdentificationNumbers);
        }

        private bool IsLastSuccessfullLicenseCheckOutdated(DateTimeOffset lastCheck)
        {
            // Strictly older than 10 days counts as outdated: a check 11 days ago returns true,
            // and one 9 days ago returns false.
            if (lastCheck < DateTimeOffset.Now - TimeSpan.FromDays(10))
            {
                return true;
            }

            return false;
        }

        private bool IsLastSuccessfullLicenseCheckAlmostOutdated(DateTimeOffset lastCheck, out int remainingDays)
        {
            // The remaining count is 9 minus the value GetRemainingLicenceDays returns for (now,
            // lastCheck). If that call returns 4, remainingDays is 5 and the check counts as
            // almost outdated; if it returns 3, remainingDays is 6 and it does not.
            remainingDays = 9 - LicenceCalculationService.GetRemainingLicenceDays(DateTimeOffset.Now, lastCheck);

            if (remainingDays <= 5)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// A missing end date counts as never expired.
        /// </summary>
        private bool IsLicenseExpired(DateTimeOffset? licenseValidTo)
        {
            return licenseValidTo.HasValue && licenseValidTo.Value < DateTimeOffset.Now;
        }

        private bool IsLicenseAlmostExpired(LicenceResult.LicenceResultBase licenseResultBase, out int remainingDays)
        {
            remainingDays = 0;

            // Both dates are needed, because the remaining days are measured from the server's
            // time rather than the device clock.
            if (!licenseResultBase.ValidTo.HasValue || !licenseResultBase.ServerTime.HasValue)
            {
                return false;
            }

            remainingDays = LicenceCalculationService.GetRemainingLicenceDays(licenseResultBase.ValidTo, licenseResultBase.ServerTime.Value);

            // Any value of 30 or less warns, including zero or negative values: 12 returns true
            // and 45 returns false.
            return remainingDays <= 30;
        }

        private bool IsLicenseAlmostExpired(DateTimeOffset? licenseValidTo, out int remainingDays)
        {
            remainingDays = 0;

            if (!licenseValidTo.HasValue)
            {
                return false;
            }

            // Unlike the server-result overload, this measures from the device's current time,
            // since no server time is stored.
            remainingDays = LicenceCalculationService.GetRemainingLicenceDays(licenseValidTo);

            return remainingDays <= 30;
        }
    }
}
