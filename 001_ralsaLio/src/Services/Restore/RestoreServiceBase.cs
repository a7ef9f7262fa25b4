/*
 * Runs the shared steps of restoring a company database from a backup zip and leaves the final
 * placement to a subclass's ExecuteRestore. Restore picks the file, unzips it into the temp folder
 * with password retries, finds the database file, checks its integrity, migrates it, and then
 * reads the Company and Settings rows. Each database step opens its own temporary connection
 * through DoWithTempConnection. The protected helpers give subclasses their outcomes: creating a
 * new company unit, overwriting another unit's database file, or checking the license before
 * overwriting. Initialize must be called first, because the progress reporters are used without
 * null checks, and the temp folder is deleted after every run.
 */
namespace ralsaLio.Services.Restore;

using Database.Connections;
using Database.Providers.ConnectionProviders;
using Database.Services;
using Exceptions;
using Models;
using Models.GlobalDatabase.Tables;
using Providers;
using Repositories.CompanyDatabase;
using Resources;
using Database;
using Database.Providers;
using License.Services;
using Migration;
using MultiUnitSupport;
using MultiUnitSupport.Duplication;
using MultiUnitSupport.Results;
using System.Linq;
using Velsara.Common.Extensions;
using Xamarin.Forms;
using CompanyUnit = Models.GlobalDatabase.Tables.CompanyUnit;
using System.Threading.Tasks;
using Constants.Xml;

/// <summary>
/// Outcome handed back to the caller. A default instance (Success false, no Exception, no message)
/// is how cancellations are reported, and CompanyUnitToOpen names the unit to open afterwards when
/// it is set.
/// </summary>
public class RestoreResult
{
    public bool Success { get; set; }
    public System.Exception Exception { get; set; }
    public string ResultMessage { get; set; }
    public CompanyUnit CompanyUnitToOpen { get; set; }
}

internal abstract class RestoreServiceBase
{
    private IFileService fileService;
    
    /// <summary>
    /// Called by Restore once the backup has been unzipped, checked and migrated. It receives the
    /// Company and Settings rows read from the backup and the path of the unzipped database file.
    /// </summary>
    protected abstract Task<RestoreResult> ExecuteRestore(Company restoredCompany, Settings restoredSettings, string restoredDatabasePath);

    /// <summary>
    /// Receives the name of each step and is cleared with an empty string when Restore ends. The
    /// progress reporter below is passed only to the migration executor.
    /// </summary>
    private System.IProgress<string> BusyMessageProgress { get; set; }
    private System.IProgress<string> ProgressMessageProgress { get; set; }
    /// <summary>
    /// File name of the chosen backup without its folder, used in confirmation and result messages.
    /// Initialize resets it and Restore sets it.
    /// </summary>
    protected string ZipFileName { get; set; }
    
    /// <summary>
    /// Resolved from DependencyService on first use and reused afterwards.
    /// </summary>
    protected IFileService FileService => fileService ?? (fileService = DependencyService.Get<IFileService>());

    public void Initialize(System.IProgress<string> busyMessageProgress, System.IProgress<string> progressMessageProgress)
    {
        this.BusyMessageProgress = busyMessageProgress;
        this.ProgressMessageProgress = progressMessageProgress;
        this.ZipFileName = null;
    }

    public async Task<RestoreResult> Restore()
    {
        try
        {
            // A null or empty path means no file was chosen. PickBackupFile has already told the
            // user, so an empty result is returned.
            var tempZipFilePath = await PickBackupFile();
            if (string.IsNullOrEmpty(tempZipFilePath))
            {
                return new RestoreResult();
            }
            this.ZipFileName = System.IO.Path.GetFileName(tempZipFilePath);

            var unzippedPaths = await UnzipBackupFile(tempZipFilePath);
            var unzippedDbFilePath = FindDatabaseFile(unzippedPaths);
            // Integrity is checked before migration changes the file. Company and Settings are
            // read only after migration, so they come from the migrated schema.
            await CheckDatabaseIntegrity(unzippedDbFilePath);
            await MigrateDatabase(unzippedDbFilePath);
            var restoredCompany = await GetRestoredCompany(unzippedDbFilePath);
            var restoredSettings = await GetRestoredSettings(unzippedDbFilePath);

            return await ExecuteRestore(restoredCompany, restoredSettings, unzippedDbFilePath);
        }
        catch (System.Exception ex)
        {
            // Any failure in the steps above, including the ones thrown with localized texts, is
            // logged and turned into a failed result. Its message is the not-completed text, a
            // blank line, then "Error:" and the exception message.
            ExceptionService.LogException(ex);
            
            return new RestoreResult
            {
                Exception = ex,
                ResultMessage = $"{Strings.RestoreNotCompleted}{System.Environment.NewLine}{System.Environment.NewLine}{Strings.Error}: {ex.Message}"
            };
        }
        finally
        {
            // Runs on success, cancel and failure alike. It removes the temp folder that holds
            // every unzip attempt, and then the busy message is cleared.
            this.FileService.DeleteDir(this.FileService.TempPath);

            this.BusyMessageProgress.Report(string.Empty);
        }
    }

    /// <summary>
    /// Announces the step, then copies the restored file over the target with overwrite enabled on
    /// a thread-pool thread.
    /// </summary>
    protected Task ReplaceDatabaseFile(string restoredDatabasePath, string targetDatabasePath)
    {
        this.BusyMessageProgress.Report(Strings.OriginalDbReplacement);
        return Task.Run(() =>
        {
            FileService.CopyFile(restoredDatabasePath, targetDatabasePath, true);
        });
    }

    /// <summary>
    /// Returns true only when the license service allows the restore to continue. In that case the
    /// license check is saved into the restored database through its temporary connection and the
    /// license cache is set. A refusal returns false without saving anything.
    /// </summary>
    protected async Task<bool> CheckLicense(Company restoredCompany, Settings restoredSettings, string unzippedDbFilePath)
    {
        bool result = false;
        
        await this.DoWithTempConnection (async connection =>
        {
            this.BusyMessageProgress.Report(Strings.LicenseCheck);
            var licenseService = new RestoreLicenseService(restoredCompany, restoredSettings);
            await licenseService.CheckLicense();
            var licenseResult = await licenseService.GetLicenceProgramFlowDirective();
            if (!licenseResult.CanCountinueRestoring)
            {
                return;
            }

            licenseService.SaveLicenseCheck(restoredCompany, connection);
            licenseService.SetLicenceCache();
            result= true;
        }, unzippedDbFilePath);

        return result;
    }

    /// <summary>
    /// Reads the first Company row from the unzipped file on a background thread. An empty table
    /// raises an exception with the company-not-found text, which Restore turns into a failed
    /// result.
    /// </summary>
    private async Task<Company> GetRestoredCompany(string unzippedDbFilePath)
    {
        Company restoredCompany = null;
        await this.DoWithTempConnection (async connection =>
        {
            this.BusyMessageProgress.Report(Strings.CompanyAndSettingsLoading);
            restoredCompany = await Task.Run(() => GetRestoredCompany(connection));

            if (restoredCompany == null)
            {
                throw new System.Exception(Strings.CompanyNotFound);
            }
        }, unzippedDbFilePath);

        return restoredCompany;
    }

    /// <summary>
    /// Works like GetRestoredCompany but reads the first Settings row, and an empty table raises
    /// the settings-not-found text.
    /// </summary>
    private async Task<Settings> GetRestoredSettings(string unzippedDbFilePath)
    {
        Settings restoredSettings = null;
        await this.DoWithTempConnection (async connection =>
        {
            this.BusyMessageProgress.Report(Strings.CompanyAndSettingsLoading);
            restoredSettings = await Task.Run(() => GetRestoredSettings(connection));

            if (restoredSettings == null)
            {
                throw new System.Exception(Strings.CompanySettingsNotFound);
            }
        }, unzippedDbFilePath);

        return restoredSettings;
    }

    /// <summary>
    /// Opens the platform file picker for files with the backup extension, starting in the current
    /// backup folder, with the RestoreButton control id associated during the call. If nothing is
    /// chosen, the user is notified and the empty value is returned.
    /// </summary>
    private async Task<string> PickBackupFile()
    {
        var tempZipFilePath = string.Empty;
        tempZipFilePath = await ContainerProvider.Resolve<IControlIdService>().ExecuteWithAssociatedControlId(
            () => this.FileService.SelectFileIntent(
                BackupServiceBase.BackupFileExtension,
                DependencyService.Get<BackupServiceBase>().GetCurrentBackupDir()),
            "RestoreButton");


        if (string.IsNullOrEmpty(tempZipFilePath))
        {
            await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Notification, Strings.FileNotSelected, Strings.Ok, null);
        }

        return tempZipFilePath;
    }

    /// <summary>
    /// Tries the archive first with an empty password and asks for a password only after an
    /// InvalidZipPasswordException. Each attempt extracts into its own new GUID-named folder under
    /// TempPath, and Restore's finally removes all of them.
    /// </summary>
    private async Task<System.Collections.Generic.List<string>> UnzipBackupFile(string tempZipFilePath)
    {
        System.Collections.Generic.List<string> unzippedPaths = null;

        var password = string.Empty;
        var firstAttempt = true;
        var warning = string.Empty;

        this.BusyMessageProgress.Report(Strings.BackupUnzipping);

        InvalidZipPasswordException exc;
        do
        {
            try
            {
                var result = await this.FileService.Unzip(tempZipFilePath, System.IO.Path.Combine(this.FileService.TempPath, System.Guid.NewGuid().ToString("N")), password);
                unzippedPaths = result.UnzippedFilePaths;

                // Clearing exc ends the loop after a successful unzip.
                exc = null;
            }
            catch (InvalidZipPasswordException ex)
            {
                exc = ex;
                
                // The first prompt shows no error, because the empty password was not typed by the
                // user. From the second failure on, the error appears as a warning inside the
                // password dialog on Android and UWP, and as a separate dialog on other platforms.
                if (!firstAttempt)
                {
                    if (Device.RuntimePlatform.In(Device.Android, Device.UWP))
                    {
                        warning = Strings.InvalidPassword2;
                    }
                    else
                    {
                        await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.SettingsSecurity, Strings.InvalidPassword, Strings.Ok, null);
                    }
                }
                
                var dialogResult = await DependencyService.Get<IDialogService>().ShowPasswordDialog(Strings.SettingsSecurity, string.Format(Strings.EnterBackupPassword, this.ZipFileName), warning, Strings.Ok, Strings.Cancel);
                // When Item1 is false, the loop is left and unzippedPaths is returned while still
                // null. Otherwise the typed password is used for the next attempt.
                if (!dialogResult.Item1)
                {
                    return unzippedPaths;
                }
                
                password = dialogResult.Item2;
                firstAttempt = false;
            }
            catch (NotZipFileException)
            {
                // A file that is not a zip archive is reported with the same text as a missing
                // database file.
                throw new System.Exception(Strings.DbFileNotFound);
            }
        }
        while (exc != null);

        return unzippedPaths;
    }

    /// <summary>
    /// Picks the first unzipped file whose extension equals a dot plus the provider's extension.
    /// The comparison is ordinal and so case-sensitive. IDatabaseFileService then confirms the
    /// file's contents, and either failure reports the database as not found.
    /// </summary>
    private string FindDatabaseFile(System.Collections.Generic.List<string> unzippedPaths)
    {
        var unzippedDbFilePath = unzippedPaths.FirstOrDefault(i => System.IO.Path.GetExtension(i).Equals("." + ContainerProvider.Resolve<IDatabaseFileExtensionProvider>().Extension, System.StringComparison.Ordinal));

        if (unzippedDbFilePath == null)
        {
            throw new System.Exception(Strings.DbFileNotFound);
        }

        if (!ContainerProvider.Resolve<IDatabaseFileService>().IsDbFile(unzippedDbFilePath))
        {
            throw new System.Exception(Strings.DbFileNotFound);
        }

        return unzippedDbFilePath;
    }

    /// <summary>
    /// Runs the connection's integrity check on a background thread. A false result stops the
    /// restore with the integrity-failed text.
    /// </summary>
    private Task CheckDatabaseIntegrity(string unzippedDbFilePath)
    {
        return DoWithTempConnection(async connection =>
        {
            this.BusyMessageProgress.Report(Strings.DatabaseIntegrityCheck);
            var integrityCheckResult = await Task.Run(() => connection.CheckDatabaseIntegrity());
            if (integrityCheckResult == false)
            {
                throw new System.Exception(Strings.IntegrityCheckFailed);
            }
        }, unzippedDbFilePath);
    }

    /// <summary>
    /// Brings the unzipped database to the current schema. The migration service works on the
    /// temporary connection, and the executor reports through both progress reporters while
    /// InitializeDatabase runs. The executor is disposed before the result is examined.
    /// InitializeDatabase hands back an exception instead of throwing it here, so a non-null one is
    /// rethrown to stop Restore.
    /// </summary>
    private Task MigrateDatabase(string unzippedDbFilePath)
    {
        return DoWithTempConnection(async connection =>
        {
            this.BusyMessageProgress.Report(Strings.DatabaseMigration);

            var migrationService = ContainerProvider.Resolve<IDatabaseMigrationService<ICompanyDatabase>>();
            migrationService.Initialize(connection);

            System.Exception databaseInitException;
            using (var migrationExecutor = ContainerProvider.Resolve<IMigrationExecutor>())
            {
                migrationExecutor.Initialize(migrationService, this.BusyMessageProgress, this.ProgressMessageProgress);
                databaseInitException = await Task.Run(async () => await migrationService.InitializeDatabase());
            }

            if (databaseInitException != null)
            {
                throw databaseInitException;
            }
        }, unzippedDbFilePath);
    }

    /// <summary>
    /// Opens a temporary connection to the given file, awaits func with it, and disposes the
    /// provider afterwards even if func throws. Each database step in this class uses its own
    /// short-lived connection this way.
    /// </summary>
    private async Task DoWithTempConnection(System.Func<DatabaseConnection, Task> func, string dbFilePath)
    {
        using var tempConnectionProvider = ContainerProvider.Resolve<ITempConnectionProvider<ICompanyDatabase>>();
        tempConnectionProvider.Initialize(dbFilePath, false);
        var connection = tempConnectionProvider.GetConnection();
        await func.Invoke(connection);
    }

    private Company GetRestoredCompany(DatabaseConnection connection)
    {
        return connection.Table<Company>().FirstOrDefault();
    }

    private Settings GetRestoredSettings(DatabaseConnection connection)
    {
        return connection.Table<Settings>().FirstOrDefault();
    }

    /// <summary>
    /// Reads the last sync date from the restored database: the last import package date when the
    /// sync type is Package, otherwise the last company agenda sync. If no date is recorded, the
    /// result is DateTimeOffset.MinValue.
    /// </summary>
    protected async Task<System.DateTimeOffset> GetLastSyncTime(string unzippedDbFilePath, Constants.SyncTypeEnum syncType)
    {
        System.DateTimeOffset? lastSyncTime = null;
        await DoWithTempConnection(
            connection =>
                {
                    var repo = new SynchronizationHistoryRepository(connection);
                    lastSyncTime = syncType == Constants.SyncTypeEnum.Package
                        ? repo.GetLastSyncDate(Constants.SyncPackageType.Import)
                        : repo.GetLastSyncDate(AgendaType.Company);
                    return System.Threading.Tasks.Task.CompletedTask;
                }
            , unzippedDbFilePath);

        return lastSyncTime ?? System.DateTimeOffset.MinValue;
    }

    /// <summary>
    /// Passes the restored file, company, settings and last sync time to the new company unit
    /// loader. It copies the loader's success flag, exception and unit to open into the result.
    /// </summary>
    protected async Task<RestoreResult> RestoreToNewCompanyUnit(Company restoredCompany, Settings restoredSettings, string restoredDatabasePath)
    {
        var lastSyncTime = await GetLastSyncTime(restoredDatabasePath, restoredSettings.SyncType);
        CompanyInitializationResult companyInitializationResult = await ContainerProvider.Resolve<INewCompanyUnitLoader>().RestoreCompanyWithNewCompanyUnit(restoredDatabasePath, restoredCompany, restoredSettings, lastSyncTime);
        return new RestoreResult
        {
            Success = companyInitializationResult.Success,
            Exception = companyInitializationResult.Exception,
            CompanyUnitToOpen = companyInitializationResult.CompanyUnitToOpen,
        };
    }

    /// <summary>
    /// Overwrites the database file of the existing unit, located through its DbFileName, and
    /// returns success with that unit to open.
    /// </summary>
    protected async Task<RestoreResult> RestoreToDifferentCompanyUnit(string restoredDatabasePath, CompanyUnit duplicateCompanyUnit)
    {
        await ReplaceDatabaseFile(restoredDatabasePath, ContainerProvider.Resolve<IDatabasePathProvider>().GetPath(duplicateCompanyUnit.DbFileName));
        return new RestoreResult
        {
            Success=true,
            CompanyUnitToOpen=duplicateCompanyUnit
        };
    }
}
