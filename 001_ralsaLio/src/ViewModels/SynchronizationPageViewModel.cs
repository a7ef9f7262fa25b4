/*
 * Drives the synchronisation page. RefreshState reads document counts and last sync dates from the
 * repositories and updates the texts and flags the view binds to; it runs on initialisation, on
 * every navigation here and in the finally block of every export, import and server run. Each
 * command starts one async flow, and all commands are enabled only while IsBusy is false. Exports
 * filter documents, build and zip a package through PackageManager and then mark the documents as
 * sent. Imports unzip a package, apply its results and agendas and store the password; imports and
 * server runs end in FinishSynchronizationAsync, which may delete synchronised documents, stamps
 * the company unit's sync time and opens the result page.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Navigation;
using ralsaLio.Api;
using ralsaLio.Api.Services;
using ralsaLio.Constants;
using ralsaLio.Constants.Xml;
using ralsaLio.Models;
using ralsaLio.Models.Documents.IssueSlip;
using ralsaLio.Models.Documents.SaleVoucher;
using ralsaLio.MultiUnitSupport;
using ralsaLio.Navigation;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase;
using ralsaLio.Repositories.CompanyDatabase.Documents;
using ralsaLio.Resources;
using ralsaLio.SecureStorage;
using ralsaLio.Services;
using ralsaLio.Services.Documents;
using ralsaLio.Utils;
using ralsaLio.ViewModels.BaseViewModels;
using ralsaLio.ViewModels.Interfaces;
using ralsaLio.Xml;
using Xamarin.Forms;

namespace ralsaLio.ViewModels
{
    /// <summary>
    /// The synchronisation page. Which part it offers follows the company's sync type: packages
    /// (export of documents, import of a package from the accounting program), the mServer
    /// synchronisation server (all data or only stock item changes) or the online accounting.
    /// Each run ends on the synchronisation result page.
    /// </summary>
    public class SynchronizationPageViewModel : ViewModelWithBusyFlagSupportBase, IViewModelWithNavigationService
    {
        /// <summary>
        /// Day and month without padding zeros, a four-digit year and 24-hour time, so single-digit
        /// days and months appear as one digit.
        /// </summary>
        private const string DateFormat = "d. M. yyyy HH:mm";

        /// <summary>
        /// Counts for the three export choices, summed with issueSlipCounts into the button texts.
        /// They are filled only for the package sync type; otherwise they keep their previous
        /// values, which start at zero.
        /// </summary>
        private (int all, int notSynchronized, int notConfirmed) saleVoucherCounts;
        private (int all, int notSynchronized, int notConfirmed) issueSlipCounts;
        /// <summary>
        /// Null means never synchronised: FormatDate then shows the not-synchronised text, and a
        /// null full-sync date keeps differential sync disabled.
        /// </summary>
        private DateTimeOffset? lastFullSyncDate;
        private DateTimeOffset? lastDiffSyncDate;
        /// <summary>
        /// Set before the start-package dialog awaits, so the start package is offered at most once
        /// per instance of this view model, even if navigation reaches the page again meanwhile.
        /// </summary>
        private bool isStartPackageProcessed;
        private string exportNewText;
        private string exportNotConfirmedText;
        private string exportAllText;

        /// <summary>
        /// Each command is created lazily on first read and then reused, so the view always binds
        /// to the same instance.
        /// </summary>
        private DelegateCommand exportNewDocumentsCommand;
        private DelegateCommand exportNotConfirmedDocumentsCommand;
        private DelegateCommand exportAllDocumentsCommand;
        private DelegateCommand importPackageCommand;
        private DelegateCommand differentialSynchronizeWithServerCommand;
        private DelegateCommand fullSynchronizeWithServerCommand;
        private DelegateCommand synchronizeWithMPohodaCommand;

        public INavigationService NavigationService { get; }

        /// <summary>
        /// Read from the cache on every access, so the sync type flags follow the current settings;
        /// null settings make all three flags false.
        /// </summary>
        private Settings Settings => CompanyCacheProvider.Settings;

        /// <summary>
        /// A Progress&lt;string&gt; captures the synchronization context current at construction,
        /// so reports from managers running on worker threads reach BusyMessage on that context.
        /// </summary>
        private IProgress<string> BusyMessageProgress { get; }

        #region Sync type

        public bool IsPackageSyncType => Settings?.SyncType == SyncTypeEnum.Package;

        public bool IsMServerSyncType => Settings?.SyncType == SyncTypeEnum.MServer;

        public bool IsMPohodaSyncType => Settings?.SyncType == SyncTypeEnum.MPohoda;

        #endregion

        #region Texts

        /// <summary>
        /// Settable: the buttons bind these both ways, because a button that rewrites its own text
        /// (upper case on Android) would otherwise drop a one-way binding.
        /// </summary>
        public string ExportNewText
        {
            get => exportNewText;
            set => SetProperty(ref exportNewText, value);
        }

        public string ExportNotConfirmedText
        {
            get => exportNotConfirmedText;
            set => SetProperty(ref exportNotConfirmedText, value);
        }

        public string ExportAllText
        {
            get => exportAllText;
            set => SetProperty(ref exportAllText, value);
        }

        /// <summary>
        /// Computed on each read; RefreshState raises its change after updating the date, since
        /// nothing else notifies the view.
        /// </summary>
        public string LastFullSyncText => string.Format(Strings.LastSynchronization, FormatDate(lastFullSyncDate));

        public string LastDiffSyncText => string.Format(Strings.LastStockItemsSynchronization, FormatDate(lastDiffSyncDate));

        /// <summary>
        /// Changes since the last synchronisation can be fetched only once all data have been
        /// synchronised.
        /// </summary>
        public bool IsDifferentialSyncEnabled => lastFullSyncDate.HasValue;

        #endregion

        #region Commands

        /// <summary>
        /// The async lambda makes Execute fire and forget, so each flow catches its own exceptions.
        /// ObservesProperty makes Prism re-check CanExecute whenever IsBusy changes, which disables
        /// every button while one run is busy.
        /// </summary>
        public DelegateCommand ExportNewDocumentsCommand => exportNewDocumentsCommand ??=
            new DelegateCommand(async () => await ExportDocumentsAsync(ExportPackageType.New), CanExecute).ObservesProperty(() => IsBusy);

        public DelegateCommand ExportNotConfirmedDocumentsCommand => exportNotConfirmedDocumentsCommand ??=
            new DelegateCommand(async () => await ExportDocumentsAsync(ExportPackageType.NotConfirmed), CanExecute).ObservesProperty(() => IsBusy);

        public DelegateCommand ExportAllDocumentsCommand => exportAllDocumentsCommand ??=
            new DelegateCommand(async () => await ExportDocumentsAsync(ExportPackageType.All), CanExecute).ObservesProperty(() => IsBusy);

        /// <summary>
        /// A null path tells ImportPackageAsync to let the user pick the file.
        /// </summary>
        public DelegateCommand ImportPackageCommand => importPackageCommand ??=
            new DelegateCommand(async () => await ImportPackageAsync(null), CanExecute).ObservesProperty(() => IsBusy);

        /// <summary>
        /// The range picks the manager in SynchronizeWithServerAsync: Diff uses
        /// DifferentialPhSyncManager and Full uses PhSyncManager.
        /// </summary>
        public DelegateCommand DifferentialSynchronizeWithServerCommand => differentialSynchronizeWithServerCommand ??=
            new DelegateCommand(async () => await SynchronizeWithServerAsync(SyncRange.Diff), CanExecute).ObservesProperty(() => IsBusy);

        public DelegateCommand FullSynchronizeWithServerCommand => fullSynchronizeWithServerCommand ??=
            new DelegateCommand(async () => await SynchronizeWithServerAsync(SyncRange.Full), CanExecute).ObservesProperty(() => IsBusy);

        public DelegateCommand SynchronizeWithMPohodaCommand => synchronizeWithMPohodaCommand ??=
            new DelegateCommand(async () => await SynchronizeWithMPohodaAsync(), CanExecute).ObservesProperty(() => IsBusy);

        /// <summary>
        /// Shared by all seven commands.
        /// </summary>
        private bool CanExecute() => !IsBusy;

        #endregion

        public SynchronizationPageViewModel(INavigationService navigationService)
        {
            NavigationService = navigationService;
            // Each reported message replaces the busy text shown during long steps.
            BusyMessageProgress = new Progress<string>(message => BusyMessage = message);
        }

        protected override async Task ExecuteInitializeViewModel()
        {
            await base.ExecuteInitializeViewModel();
            // Fills counts, dates and texts before the page is first shown.
            RefreshState();
        }

        /// <summary>
        /// When the app was opened with a package, the package is offered for import once.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // Refreshes on every navigation to the page, so counts and dates match the latest run.
            RefreshState();

            // Only the package sync type handles a start package. Other types return before the
            // flag is set or the stored path is removed, so switching to package sync later still
            // offers the package.
            if (isStartPackageProcessed || !IsPackageSyncType)
            {
                return;
            }

            var packageService = DependencyService.Get<IPackageService>();
            // The null-conditional call means a platform without the service gives a null path and
            // ends the method here.
            var startPackagePath = packageService?.GetStartPackageUri();
            if (string.IsNullOrWhiteSpace(startPackagePath))
            {
                return;
            }

            // The flag and the stored path are cleared before the dialog awaits, so neither a
            // second navigation during the dialog nor a later start offers the same package again.
            isStartPackageProcessed = true;
            packageService.DeleteStartPackageUri();

            // iOS shows only the file name; other platforms show the path as given.
            var packageName = Device.RuntimePlatform == Device.iOS ? Path.GetFileName(startPackagePath) : startPackagePath;
            var confirmed = await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Notification,
                string.Format(Strings.StartImport, Environment.NewLine + packageName), Strings.Yes, Strings.No);

            if (confirmed)
            {
                // The package is copied to a temporary directory first, and the path of that copy
                // is passed to the import.
                await ImportPackageAsync(await DependencyService.Get<IFileService>().CopyFileToTempDir(startPackagePath, null));
            }
        }

        #region State

        /// <summary>
        /// Package sync reads the export counts and takes the last package import as the full-sync
        /// date; the other types take the last company agenda sync. The stock item date is read for
        /// every type. The export texts notify through SetProperty, while the computed properties
        /// need the explicit raises below.
        /// </summary>
        private void RefreshState()
        {
            var historyRepository = ContainerProvider.Resolve<SynchronizationHistoryRepository>();

            if (IsPackageSyncType)
            {
                saleVoucherCounts = ContainerProvider.Resolve<SaleVoucherRepository>().GetCountsForPackageExport();
                issueSlipCounts = ContainerProvider.Resolve<IssueSlipRepository>().GetCountsForPackageExport();
                lastFullSyncDate = historyRepository.GetLastSyncDate(SyncPackageType.Import);
            }
            else
            {
                lastFullSyncDate = historyRepository.GetLastSyncDate(AgendaType.Company);
            }

            lastDiffSyncDate = historyRepository.GetLastSyncDate(AgendaType.StockItem);

            RaisePropertyChanged(nameof(IsPackageSyncType));
            RaisePropertyChanged(nameof(IsMServerSyncType));
            RaisePropertyChanged(nameof(IsMPohodaSyncType));
            // Each text sums both document kinds: 3 unsent sale vouchers and 2 unsent issue slips
            // give 5 in the New button text.
            ExportNewText = string.Format(Strings.ExportNewDocuments, saleVoucherCounts.notSynchronized + issueSlipCounts.notSynchronized);
            ExportNotConfirmedText = string.Format(Strings.ExportNotConfirmedDocuments, saleVoucherCounts.notConfirmed + issueSlipCounts.notConfirmed);
            ExportAllText = string.Format(Strings.ExportAllDocuments, saleVoucherCounts.all + issueSlipCounts.all);
            RaisePropertyChanged(nameof(LastFullSyncText));
            RaisePropertyChanged(nameof(LastDiffSyncText));
            RaisePropertyChanged(nameof(IsDifferentialSyncEnabled));
        }

        private static string FormatDate(DateTimeOffset? date)
        {
            // Converted to the device's local time before formatting.
            return date.HasValue ? date.Value.LocalDateTime.ToString(DateFormat) : Strings.NotSynchronized;
        }

        #endregion

        #region Package export

        /// <summary>
        /// Writes the chosen documents into a package for the accounting program and marks them
        /// as sent, so "new" documents are not offered again.
        /// </summary>
        private async Task ExportDocumentsAsync(ExportPackageType exportPackageType)
        {
            // Any exception, including one from a dialog, ends in a failure dialog. The finally
            // block refreshes the counts whether the export finished, stopped early or failed.
            try
            {
                using (DoWithBusyAction())
                {
                    // Only the first message; PackageManager reports its later steps through
                    // BusyMessageProgress.
                    BusyMessage = Strings.ExportSaleVouchers;

                    var saleVoucherRepository = ContainerProvider.Resolve<SaleVoucherRepository>();
                    var issueSlipRepository = ContainerProvider.Resolve<IssueSlipRepository>();

                    // Loading and filtering run on a worker thread; the repositories' own
                    // predicates decide which documents count as New or NotConfirmed.
                    var saleVouchers = await Task.Run(() => FilterForExport(saleVoucherRepository.GetAllWithItemsForPackageExport(), exportPackageType,
                        SaleVoucherRepository.NewDocumentsFilter, SaleVoucherRepository.NotConfirmedDocumentsFilter));
                    var issueSlips = await Task.Run(() => FilterForExport(issueSlipRepository.GetAllWithItemsForPackageExport(), exportPackageType,
                        IssueSlipRepository.NewDocumentsFilter, IssueSlipRepository.NotConfirmedDocumentsFilter));

                    // When both lists are empty, no package is created and no document is marked.
                    if (!saleVouchers.Any() && !issueSlips.Any())
                    {
                        await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Notification, Strings.NoAvailableDocuments, Strings.Ok);
                        return;
                    }

                    var fileService = DependencyService.Get<IFileService>();
                    fileService.UnsetPackageTempPath();

                    var packageManager = new PackageManager();
                    packageManager.Initialize(CompanyCacheProvider.ActiveCompany.IsTestCompany, BusyMessageProgress);

                    // Build, zip, record in history, delete the temporary directory: if any of
                    // these throws, the marking below is skipped and the documents keep their
                    // state.
                    await packageManager.CreatePackage(saleVouchers, issueSlips);
                    var packagePath = await packageManager.CreateZipedPackage();
                    await packageManager.SavePackageExportToHistory();
                    packageManager.DeleteTempDirectory();

                    // Marking and saving run on a worker thread and only after the package exists.
                    await Task.Run(() =>
                    {
                        MarkAsExported(saleVouchers);
                        MarkAsExported(issueSlips);
                        saleVoucherRepository.UpdateAll(saleVouchers);
                        issueSlipRepository.UpdateAll(issueSlips);
                    });

                    // Uses the file name of the zip path, or the manager's package name when no
                    // path came back.
                    var message = string.Format(Strings.PackageCreated, Path.GetFileName(packagePath ?? packageManager.GetPackageName()));
                    // Any validation text from the manager is appended after a blank line.
                    if (!string.IsNullOrEmpty(packageManager.ValidationMessage))
                    {
                        message += Environment.NewLine + Environment.NewLine + packageManager.ValidationMessage;
                    }

                    await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.ExportToPohoda, message, Strings.Ok);
                }
            }
            catch (SynchronizationException exception)
            {
                await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.SynchronizationFailed, exception.Message, Strings.Ok);
            }
            catch (Exception exception)
            {
                ExceptionService.LogException(exception);
                await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.SynchronizationFailed, Strings.ExportSaleVouchersFailed, Strings.Ok);
            }
            finally
            {
                RefreshState();
            }
        }

        /// <summary>
        /// Any type other than New or NotConfirmed, in practice All, exports every document. The
        /// result is a list, so the same objects can be checked, written, marked and saved without
        /// running the query again.
        /// </summary>
        private static List<TDocument> FilterForExport<TDocument>(IEnumerable<TDocument> documents, ExportPackageType exportPackageType,
            Func<TDocument, bool> newDocumentsFilter, Func<TDocument, bool> notConfirmedDocumentsFilter)
        {
            switch (exportPackageType)
            {
                case ExportPackageType.New:
                    return documents.Where(newDocumentsFilter).ToList();
                case ExportPackageType.NotConfirmed:
                    return documents.Where(notConfirmedDocumentsFilter).ToList();
                default:
                    return documents.ToList();
            }
        }

        /// <summary>
        /// A document that the accounting program has already confirmed keeps its state.
        /// </summary>
        private static void MarkAsExported<TDocument>(IEnumerable<TDocument> documents)
            where TDocument : Models.Documents.IDocument
        {
            // Documents in the confirmed or warning state keep it; every other document, including
            // one sent before, becomes Synchronized with the current time. Example: of three
            // documents that are unsent, Synchronized and SynchronizedAndConfirmed, the first two
            // get the new time and the third is untouched.
            foreach (var document in documents.Where(d => d.PhSyncStatus != SyncStatusEnum.SynchronizedAndConfirmed && d.PhSyncStatus != SyncStatusEnum.SynchronizedWithWarning))
            {
                document.PhSyncStatus = SyncStatusEnum.Synchronized;
                document.PhSyncDate = DateTimeOffset.Now;
            }
        }

        #endregion

        #region Package import

        /// <summary>
        /// Imports a package from the accounting program: the confirmations of the documents sent
        /// before, then the company and its agendas. Without a path the user picks the file.
        /// </summary>
        private async Task ImportPackageAsync(string packagePath)
        {
            try
            {
                // The picker runs before the busy scope, so the page is not marked busy while the
                // user chooses.
                if (string.IsNullOrWhiteSpace(packagePath))
                {
                    var fileService = DependencyService.Get<IFileService>();
                    // Opens the picker for the package extension, starting in the documents
                    // folder, under the import button's control id.
                    packagePath = await ContainerProvider.Resolve<IControlIdService>().ExecuteWithAssociatedControlId(
                        () => fileService.SelectFileIntent(PackageManager.PackageFileExtension, fileService.DocumentsPath),
                        nameof(Strings.ImportPackageButton));

                    // An empty result stops the import with a notice, not an error.
                    if (string.IsNullOrWhiteSpace(packagePath))
                    {
                        await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Notification, Strings.PackageNotSelected, Strings.Ok);
                        return;
                    }
                }

                // Declared outside the busy scope, so the result page opens only after the scope
                // has ended.
                SynchronizationResult synchronizationResult;
                using (DoWithBusyAction())
                {
                    BusyMessage = Strings.InitializingLoadPackage;

                    DependencyService.Get<IFileService>().UnsetPackageTempPath();

                    var packageManager = new PackageManager();
                    packageManager.Initialize(CompanyCacheProvider.ActiveCompany.IsTestCompany, BusyMessageProgress);

                    var companyUnitId = ContainerProvider.Resolve<IActiveCompanyUnitCache>().ActiveCompanyUnit.Id;
                    // Loads the password saved for the active company unit, or null when none is
                    // stored, and hands it to the unzip step.
                    var savedPassword = (await ContainerProvider.Resolve<ISecureStorageService>().LoadPackagePasswordAsync(companyUnitId))?.Value;

                    // A failed unzip returns without a message from this method; the finally block
                    // still refreshes. The returned password is kept so it can be stored after a
                    // successful import.
                    var (unzipped, password) = await packageManager.UnzipPackage(packagePath, savedPassword);
                    if (!unzipped)
                    {
                        return;
                    }

                    // Confirmations of documents sent earlier are processed first; the company and
                    // agenda results are then appended to the same result, so the result page
                    // lists both.
                    synchronizationResult = await packageManager.ProcessResponsePackage();
                    await packageManager.SavePackageResponseToHistory();

                    await packageManager.InitializeCompany(true);
                    var agendasResult = await packageManager.InitializeAgendas();
                    foreach (var item in agendasResult.Items)
                    {
                        synchronizationResult.Items.Add(item);
                    }

                    await packageManager.SavePackageImportToHistory();
                    // The password is stored only after every earlier step has succeeded.
                    await packageManager.SavePackagePassword(password);
                    packageManager.DeleteTempDirectory();
                }

                // False and a null count mean a package import: document deletion may then follow
                // the settings in FinishSynchronizationAsync.
                await FinishSynchronizationAsync(synchronizationResult, false, null);
            }
            catch (SynchronizationException exception)
            {
                await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.ImportFailed, exception.Message, Strings.Ok);
            }
            catch (Exception exception)
            {
                ExceptionService.LogException(exception);
                await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.ImportFailed, Strings.ImportFail, Strings.Ok);
            }
            finally
            {
                RefreshState();
            }
        }

        #endregion

        #region Server synchronisation

        /// <summary>
        /// Runs a full or differential server sync through one manager chosen by the range; both
        /// share the Initialize and Synchronize calls of PhSyncManagerBase.
        /// </summary>
        private async Task SynchronizeWithServerAsync(SyncRange syncRange)
        {
            try
            {
                SynchronizationResult synchronizationResult;
                using (DoWithBusyAction())
                {
                    BusyMessage = Strings.InitializingSynchronizationWithMServer;

                    var synchronizationInfo = await SynchronizationHelper.GetSynchronizationInfoAsync();
                    PhSyncManagerBase syncManager = syncRange == SyncRange.Full ? (PhSyncManagerBase)new PhSyncManager() : new DifferentialPhSyncManager();
                    syncManager.Initialize(synchronizationInfo, BusyMessageProgress);

                    synchronizationResult = await syncManager.Synchronize();
                }

                // True marks the result as a server sync for the message; the null count lets
                // deletion follow the settings.
                await FinishSynchronizationAsync(synchronizationResult, true, null);
            }
            catch (SynchronizationException exception)
            {
                await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.SynchronizationWithMServerFailed, exception.Message, Strings.Ok);
            }
            catch (Exception exception)
            {
                ExceptionService.LogException(exception);
                await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.SynchronizationWithMServerFailed, Strings.CommunicationWithMServerFailed, Strings.Ok);
            }
            finally
            {
                RefreshState();
            }
        }

        /// <summary>
        /// This manager reports how many documents it deleted; passing that count on stops
        /// FinishSynchronizationAsync from deleting again.
        /// </summary>
        private async Task SynchronizeWithMPohodaAsync()
        {
            try
            {
                SynchronizationResult synchronizationResult;
                int deletedDocumentsCount;
                using (DoWithBusyAction())
                {
                    BusyMessage = Strings.InitializingSynchronizationWithMPohoda;

                    var synchronizationInfo = await SynchronizationHelper.GetSynchronizationInfoAsync();
                    var syncManager = new MphSyncManager();
                    syncManager.Initialize(synchronizationInfo, BusyMessageProgress);

                    synchronizationResult = await syncManager.Synchronize();
                    deletedDocumentsCount = syncManager.DeletedDocumentsCount;
                }

                await FinishSynchronizationAsync(synchronizationResult, false, deletedDocumentsCount);
            }
            catch (UnauthenticatedException exception)
            {
                // Authentication failures are shown by the exception itself and are not logged.
                await exception.ShowException();
            }
            catch (SynchronizationException exception)
            {
                await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.SynchronizationFailed, exception.Message, Strings.Ok);
            }
            catch (Exception exception)
            {
                ExceptionService.LogException(exception);
                // Unlike the other flows, the raw exception message is shown after logging.
                await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.SynchronizationFailed, exception.Message, Strings.Ok);
            }
            finally
            {
                RefreshState();
            }
        }

        #endregion

        #region Result

        /// <summary>
        /// Deletes the synchronised documents when the settings ask for it, records the time of
        /// the synchronisation on the company unit and shows the result page.
        /// </summary>
        private async Task FinishSynchronizationAsync(SynchronizationResult synchronizationResult, bool isMServerSyncType, int? deletedDocumentsCount)
        {
            // Read once, so every check and both counts below use the same settings object.
            var settings = Settings;
            int? notDeletedDocumentsCount = null;

            // Deletion runs only when the caller gave no count, settings exist and allow it, and
            // the type is not MPohoda. Both services get the same day limit, and their counts are
            // added: 4 sale vouchers plus 2 issue slips give 6.
            if (deletedDocumentsCount == null && settings != null && settings.DeleteSynchronizedDocuments && settings.SyncType != SyncTypeEnum.MPohoda)
            {
                deletedDocumentsCount =
                    await ContainerProvider.Resolve<IDocumentService<Document, DocumentItem>>().DeleteSynchronizedDocumentsAsync(settings.DeleteDocumentsDayLimit)
                    + await ContainerProvider.Resolve<IDocumentService<IssueSlip, IssueSlipItem>>().DeleteSynchronizedDocumentsAsync(settings.DeleteDocumentsDayLimit);
                // Stays null whenever deletion is skipped, as does the deleted count for package
                // and server runs without deletion.
                notDeletedDocumentsCount = await SynchronizationHelper.GetNotDeletedDocumentsCount(settings, synchronizationResult);
            }

            // Stamped before the message is built; a failure in that step is logged and does not
            // stop the navigation.
            await UpdateCompanyUnitSyncTimeAsync();

            var (headline, text) = SynchronizationHelper.GetSynchronizationMessage(synchronizationResult, isMServerSyncType, deletedDocumentsCount, notDeletedDocumentsCount);

            var saleVoucherRepository = ContainerProvider.Resolve<SaleVoucherRepository>();
            // MPohoda and the other types count the sale vouchers left out of synchronisation with
            // different repository queries.
            var notIncludedDocumentsCount = settings?.SyncType == SyncTypeEnum.MPohoda
                ? saleVoucherRepository.GetNotIncludedToMphSynchronizationDocumentsCount()
                : saleVoucherRepository.GetNotIncludedToPhSynchronizationDocumentsCount();

            // The keys are plain strings, so the result page must read them by these exact names.
            var navigationParameters = new NavigationParameters
            {
                { "DocumentsSyncResult", synchronizationResult.GetDocumentSynchronizationResultDetail() },
                { "NotIncludedDocumentsCount", notIncludedDocumentsCount },
                { "SyncResult", headline },
                { "SyncResult2", text },
            };

            await NavigationService.NavigateToAsync("SynchronizationResultPage", navigationParameters);
        }

        /// <summary>
        /// Does nothing when no company unit is active. It passes the current time and the current
        /// user's guid, which is null when there is no current user.
        /// </summary>
        private static async Task UpdateCompanyUnitSyncTimeAsync()
        {
            try
            {
                var companyUnit = ContainerProvider.Resolve<IActiveCompanyUnitCache>().ActiveCompanyUnit;
                if (companyUnit != null)
                {
                    await ContainerProvider.Resolve<ICompanyUnitUpdater>().UpdateCompanyUnit(companyUnit, CompanyCacheProvider.ActiveCompany,
                        CompanyCacheProvider.Settings, DateTimeOffset.Now, MphUserProvider.CurrentUser?.Guid);
                }
            }
            catch (Exception exception)
            {
                // The company unit list only shows the time; a failure here must not hide the
                // result of the synchronisation.
                ExceptionService.LogException(exception);
            }
        }

        #endregion
    }
}
