/*
 * Opens the selected company and decides which page the user lands on. It first backs up the
 * company database if a migration is pending, then initializes the database, publishes the
 * company-changed events and runs background duplicate checks. Next it imports numerical series
 * for a test company, shows the backup result and checks the license. After that come three gates
 * in order: logout, PIN lock and EET certificate. Each gate can navigate elsewhere and end the
 * run. Initialize must be called before OpenCompany because the PIN and agenda steps dereference
 * the stored services. CheckLicense stores CanOpenCashBoxPage, which GetTargetPage reads later, so
 * their order matters.
 */
using ralsaLio.Api.Services;
using ralsaLio.AppProperties;
using ralsaLio.Constants;
using ralsaLio.Database;
using ralsaLio.Database.Providers;
using ralsaLio.Database.Providers.ConnectionProviders;
using ralsaLio.Database.Services;
using ralsaLio.Eet;
using ralsaLio.Events;
using ralsaLio.Exceptions;
using ralsaLio.Migration;
using ralsaLio.Models;
using ralsaLio.Models.Documents.IssueSlip;
using ralsaLio.Models.Documents.SaleVoucher;
using ralsaLio.Models.GlobalDatabase.Tables;
using ralsaLio.MultiUnitSupport.Results;
using ralsaLio.Navigation;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase.Documents;
using ralsaLio.Resources;
using ralsaLio.SecureStorage;
using ralsaLio.Services;
using ralsaLio.Services.OpenAgendaService;
using ralsaLio.Utils;
using ralsaLio.Utils.Attributes;
using ralsaLio.Xml;
using Prism.Navigation;
using Velsara.Common.Util;
using Velsara.Eet.Models;
using Velsara.Eet.Security;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ralsaLio.MultiUnitSupport
{
    [IocRegisterIncludingInterfacesAsMultiInstance]
    class CompanyInitializer : ICompanyInitializer
    {
        private INavigationService NavigationService { get; set; }
        private IOpenAgendaService OpenAgendaService { get; set; }
        private IProgress<string> BusyMessage { get; set; }
        private IProgress<string> ProgressMessage { get; set; }
        /// <summary>
        /// Set only by CheckLicense and read by GetTargetPage. It stays false until the license
        /// directive allows the cash box page, so BackupPage is the fallback target.
        /// </summary>
        private bool CanOpenCashBoxPage { get; set; } = false;

        /// <summary>
        /// Only stores the collaborators. The progress sinks may be null because every report goes
        /// through ?., but the two services are used without null checks.
        /// </summary>
        public void Initialize(INavigationService navigationService, IOpenAgendaService openAgendaService, IProgress<string> busyMessage, IProgress<string> progressMessage)
        {
            NavigationService = navigationService;
            OpenAgendaService = openAgendaService;
            BusyMessage = busyMessage;
            ProgressMessage = progressMessage;
        }

        /// <summary>
        /// Every early return hands back the result with no Exception set, the same as a completed
        /// run. Only a thrown exception is recorded, after being logged.
        /// </summary>
        public async Task<OpenCompanyResult> OpenCompany()
        {
            OpenCompanyResult result = new OpenCompanyResult();

            try
            {
                // Runs before InitializeCompanyDatabase so that the pending-migration check and
                // the copy both see the database as it was before initialization.
                var backupResultPath = await CreateBackup();

                // inicializace databáze firmy
                bool initializationResult = await InitializeCompanyDatabase();
                // A failed initialization stops here, before any event is published or any page is
                // opened.
                if (!initializationResult)
                    return result;

                // Published only after a successful initialization, so subscribers see the newly
                // opened company.
                EventSystem.Publish<ActiveCompanyChangedEvent>();
                EventSystem.Publish<CompanyOpenedEvent>();

                // Awaited, so the duplicate checks finish before the flow continues, but they run
                // off the calling thread inside Task.Run.
                await CheckDataIntegrityAsync();

                await AddMissingNumericalSeriesToTestingCompany();

                await ShowBackupResult(backupResultPath);

                // Must come before OpenAgenda, because it sets CanOpenCashBoxPage.
                await CheckLicense();

                // True means the login page has already been opened, so the rest of the flow is
                // skipped.
                if (await CheckMPohodaLogout(CompanyCacheProvider.Settings))
                {
                    return result;
                }

                // True means the lock page has already been opened.
                if (await CheckPin(CompanyCacheProvider.Settings))
                    return result;

                var validityResult = await CheckEetCertificateValidity(CompanyCacheProvider.Settings);
                // True means the certificate problem needs the user's attention, so the settings
                // page opens on the EET tab instead of the agenda.
                if (await ResolveCheckEetCertificateValidity(validityResult))
                {
                    await OpenEetCertificateSettings();
                    return result;
                }

                await OpenAgenda();
            }
            catch (Exception ex)
            {
                result.Exception = ex;
                ExceptionService.LogException(ex);
            }

            return result;
        }

        private async Task<bool> InitializeCompanyDatabase()
        {
            IDatabaseInitializationService<ICompanyDatabase> databaseInitializationService =
                ContainerProvider.Resolve<IDatabaseInitializationService<ICompanyDatabase>>();

            // The progress sinks are handed over before InitializeDatabase so that service can
            // report its own progress.
            databaseInitializationService.InitializeService(BusyMessage, ProgressMessage);

            var result = await databaseInitializationService.InitializeDatabase();
            return result.Success;
        }

        private async Task AddMissingNumericalSeriesToTestingCompany()
        {
            // A missing active company counts as not being a test company.
            bool isTestCompany = CompanyCacheProvider.ActiveCompany?.IsTestCompany ?? false;
            if (isTestCompany)
            {
                await ContainerProvider.Resolve<NumericalSeriesImportManager>().ImportMissingNumericalSeriesToTestingCompany();
            }
        }

        /// <summary>
        /// Vytvoří zálohu firemní databáze
        /// </summary>
        private async Task<BackupResultPath> CreateBackup()
        {
            // Returns null, meaning no backup, when there is no pending migration, no active
            // company, a test company or the MPohoda sync type.
            IDatabaseMigrationService<ICompanyDatabase> migrationService =
                ContainerProvider.Resolve<IDatabaseMigrationService<ICompanyDatabase>>();

            // inicializace spojení
            migrationService.InitializeWithDefaultConnection();

            // zjištění, zda je potřeba databázi migrovat
            if (!migrationService.ExistsPendingMigration())
                return null;

            // With Settings null, the nullable SyncType is null and the comparison gives false.
            bool isMph = CompanyCacheProvider.Settings?.SyncType == SyncTypeEnum.MPohoda;

            // databázi migrujeme pouze pokud není firmě testovací a zároveň nejedná se o mPohodu
            if (CompanyCacheProvider.ActiveCompany == null || CompanyCacheProvider.ActiveCompany.IsTestCompany || isMph)
                return null;

            BusyMessage?.Report(Strings.DatabaseBackuping);

            var backupService = DependencyService.Get<BackupServiceBase>();
            try
            {
                // záloha databáze
                return await PermissionContainer.DoInStoragePermissionContainer(() => backupService.CreateBackup());
            }
            catch (Exception ex)
            {
                // A failed backup is logged and shown to the user with the exception message. It
                // then returns null, so opening continues without a backup.
                ExceptionService.LogException(ex);
                await DependencyService.Get<IDialogService>()
                    .ShowDialogAsync(Strings.Error, string.Format(Strings.BackupFailed, ex.Message), Strings.Ok, null);
                return null;
            }
        }

        private async Task ShowBackupResult(BackupResultPath resultPath)
        {
            // A null result or an empty path shows nothing. This covers every case where
            // CreateBackup skipped or failed.
            if (!string.IsNullOrEmpty(resultPath?.BackupPath))
            {
                if (CompanyCacheProvider.Settings?.CreateBackupSecured ?? false)
                {
                    // The dialog's bool result is inverted, so shareBackup is true exactly when
                    // ShowReversedDialog returns false.
                    bool shareBackup = !(await DependencyService.Get<IDialogService>()
                                             .ShowReversedDialog(Strings.Notification,
                                                                 string.Format(Strings.BackupSuccessfullyCreated,
                                                                               System.IO.Path.GetFileName(resultPath.BackupPath)),
                                                                 Strings.Ok, Strings.Share));
                    if (shareBackup)
                    {
                        await DependencyService.Get<BackupServiceBase>().ShareBackup(resultPath);
                    }
                }
                else
                {
                    // Without the secured option only a notification appears, naming the backup by
                    // file name rather than full path.
                    await DependencyService.Get<IDialogService>()
                        .ShowDialogAsync(Strings.Notification, string.Format(Strings.BackupSuccessfullyCreated, System.IO.Path.GetFileName(resultPath.BackupPath)), Strings.Ok, null);
                }
            }
        }

        /// <summary>
        /// Spustí kontrolu duplicit
        /// </summary>
        private Task CheckDataIntegrityAsync()
        {
            return Task.Run(() =>
                                {
                                    // With no active company there is nothing to check.
                                    if (CompanyCacheProvider.ActiveCompany == null)
                                        return;

                                    // Each repository gets its own try block so that a failure in
                                    // the sale voucher check does not skip the issue slip check.
                                    // Exceptions are only logged and never reach OpenCompany.
                                    try
                                    {
                                        var saleVoucherDocumentRepository =
                                            ContainerProvider
                                                .Resolve<IDocumentRepository<Document, DocumentItem>>();
                                        saleVoucherDocumentRepository.ThrowIfExistsDuplicitDocumentNumber();
                                    }
                                    catch (Exception ex)
                                    {
                                        ExceptionService.LogException(ex);
                                    }

                                    try
                                    {
                                        var issueSlipDocumentRepository =
                                            ContainerProvider
                                                .Resolve<IDocumentRepository<IssueSlip, IssueSlipItem>>();
                                        issueSlipDocumentRepository.ThrowIfExistsDuplicitDocumentNumber();
                                    }
                                    catch (Exception ex)
                                    {
                                        ExceptionService.LogException(ex);
                                    }
                                });
        }

        private async Task CheckLicense()
        {
            BusyMessage?.Report(Strings.AppVersionAndLicenseCheck);
            // The service is built directly from the cached company and settings rather than
            // resolved from the container.
            var licenseService = new License.Services.OnStartLicenseService(CompanyCacheProvider.ActiveCompany, CompanyCacheProvider.Settings);
            await licenseService.CheckLicense();

            var programFlowDirective = await licenseService.GetLicenceProgramFlowDirective();

            // Copied from the directive after the license check has run, so a failed check leaves
            // it false or throws out to OpenCompany.
            CanOpenCashBoxPage = programFlowDirective.OpenCashBoxPage;
        }

        /// <summary>
        /// Spustí kontrolu zadání PINu
        /// </summary>
        private async Task<bool> CheckPin(Settings settings)
        {
            BusyMessage?.Report(Strings.PinCheck);
            // Locking needs settings, at least one of the two flags, and a non-empty PIN. For
            // example, IsCheckPinAtStartup true with no PIN set does not lock; GetTargetPage may
            // then route to SettingsPage instead.
            bool isLocked = settings != null && (settings.IsCheckPinAtStartup || settings.IsApplicationLocked)
                                             && !string.IsNullOrEmpty(settings.Pin);
            if (isLocked)
            {
                await NavigationService.NavigateToAsync("/LockPage");
            }

            return isLocked;
        }
        /// <summary>
        /// Spustí kontrolu nutnosti odhlášení uživatele z mPohody
        /// </summary>
        private async Task<bool> CheckMPohodaLogout(Settings settings)
        {
            // Applies only to the MPohoda sync type. Missing settings count as no logout.
            if (settings == null || settings.SyncType != SyncTypeEnum.MPohoda)
            {
                return false;
            }

            var logoutService = ContainerProvider.Resolve<IMphLogoutService>();
            // SkipFullLogout works as a one-shot flag: it is reset here, so only the next open
            // passes through and the one after that goes to the login page.
            if (logoutService.SkipFullLogout)
            {
                logoutService.SkipFullLogout = false;
                return false;
            }

            await App.OpenLoginPage();
            return true;
        }

        /// <summary>
        /// Načte certifikát
        /// </summary>
        /// <returns>Informace o certifikátu</returns>
        private async Task<CertificateInfo> LoadCertificate(Settings settings)
        {
            CertificateInfo certificateInfo = null;
            // A certificate is loaded only when EET is enabled, already in effect (EetUsedFrom not
            // later than now) and has an alias. Otherwise null is returned.
            if (settings != null && settings.IsEetUsed &&
                settings.EetUsedFrom <= DateTime.Now &&
                settings.EetCertificateAlias != null)
            {
                BusyMessage?.Report(Strings.EetCertificateValidityCheck);
                try
                {
                    ICertificateProvider certificateProvider = AlredorDependencyContainerProvider
                        .Container.Resolve<ICertificateProvider>();
                    // If Init returns false or throws, the result stays null. Exceptions are
                    // logged and not rethrown.
                    if (await certificateProvider.Init(settings.EetCertificateAlias))
                    {
                        certificateInfo = certificateProvider.GetCertificateInfo();
                    }
                }
                catch (Exception ex)
                {
                    ExceptionService.LogException(ex);
                }
            }

            return certificateInfo;
        }

        /// <summary>
        /// Spustí kontrolu validity certifikátu
        /// </summary>
        private async Task<CheckCertificateValidityResult> CheckEetCertificateValidity(Settings settings)
        {
            var certificateInfo = await LoadCertificate(settings);
            // A null certificate info is passed to the validity service as it is.
            return ContainerProvider.Resolve<IEetCertificateValidityService>()
                                    .CheckCertificateValidity(certificateInfo);
        }

        /// <summary>
        /// Vyřeší výsledek kontroly validity certifikátu
        /// </summary>
        /// <param name="validityResult"></param>
        /// <returns></returns>
        private async Task<bool> ResolveCheckEetCertificateValidity(CheckCertificateValidityResult validityResult)
        {
            return await ContainerProvider.Resolve<IEetCertificateValidityService>()
                                          .ResolveCheckCertificateValidityResultOnAppStart(validityResult);
        }

        /// <summary>
        /// Otevření hlavní stránky nebo stránky nastavení
        /// </summary>
        private Task OpenAgenda()
        {
            // The page and the parameters both evaluate IsNeededToFillPin, so SettingsPage always
            // receives the PIN parameter as long as the settings do not change between the two
            // calls.
            string pageName = GetTargetPage();

            NavigationParameters navigationParameters = GetNavigationParameters();

            return OpenAgendaService.OpenAgenda(pageName, navigationParameters);
        }
        /// <summary>
        /// Otevření stránky nastavení na kartě EET
        /// </summary>
        private Task OpenEetCertificateSettings()
        {
            IEetCertificateValidityService eetCertificateValidityService =
                            ContainerProvider.Resolve<IEetCertificateValidityService>();

            // Both calls on the validity service are made before navigating to SettingsPage.
            eetCertificateValidityService.DisableInvalidCertificateWarning();
            eetCertificateValidityService.RequestEetTabPageOpening();

            return OpenAgendaService.OpenAgenda("SettingsPage", null);
        }

        /// <summary>
        /// Priority order: missing PIN, then license, then the default. For example, if a PIN is
        /// needed and the license allows the cash box, the result is still SettingsPage.
        /// </summary>
        private string GetTargetPage()
        {
            if (CompanyCacheProvider.Settings?.IsNeededToFillPin() ?? false)
            {
                return "SettingsPage";
            }

            if (!CanOpenCashBoxPage)
            {
                return "BackupPage";
            }

            return "CashBoxPage";
        }

        /// <summary>
        /// Returns parameters only in the SettingsPage case from GetTargetPage, flagging that the
        /// PIN is null or empty; every other page gets null.
        /// </summary>
        private NavigationParameters GetNavigationParameters()
        {
            if (CompanyCacheProvider.Settings?.IsNeededToFillPin() ?? false)
            {
                NavigationParameters navigationParameters = new NavigationParameters();
                navigationParameters.Add("SettingsSecurityActionNeeded", SettingsInvalidValue.PinNullOrEmpty);
                return navigationParameters;
            }

            return null;
        }
    }
}
