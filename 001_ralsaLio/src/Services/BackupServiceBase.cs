/*
 * Zips the active company database into a password-protected backup and copies it to the backup
 * location. It then prunes older backups as the settings allow. CreateBackup sets the order: close
 * the database connection, zip to a temp file, reopen the connection, copy the temp file with a
 * platform-specific CopyBackup, delete the temp file, then run DeleteOldBackups. Subclasses supply
 * the copy, share, prune and directory behaviour, and both the active company and its settings may
 * be null.
 */
using System;
using System.Threading.Tasks;
using ralsaLio.Database;
using ralsaLio.Database.Providers;
using ralsaLio.Database.Providers.ConnectionProviders;
using ralsaLio.Models;
using ralsaLio.MultiUnitSupport;
using ralsaLio.Providers;
using ralsaLio.SecureStorage;
using ralsaLio.SecureStorage.SecurePassword;
using ralsaLio.Utils;
using Xamarin.Forms;
using IoFile = System.IO.File;
using IoPath = System.IO.Path;

namespace ralsaLio.Services
{
    public abstract class BackupServiceBase
    {
        // Subdir, kde jsou ve vychozim stavu aplikace ulozeny zalohy
        public static string DefaultBackupSubdir => "Zalohy";
        // Pripona zip souboru, ktery otvira pouze ralsaLio
        public static string BackupFileExtension => ".mkbackup";
        /// <summary>
        /// Nazev noveho souboru pro zalohu databaze
        /// </summary>
        public static string BackupFileName
        {
            get
            {
                DateTime now = DateTime.Now;
                // With no active company the name starts with an underscore. A cash box "Main"
                // gives "Main_", then six digits of yyMMdd, an underscore, six digits of HHmmss
                // and ".mkbackup".
                string cashboxName = CompanyCacheProvider.ActiveCompany?.CashBoxName ?? string.Empty;
                return $"{cashboxName}_{now:yyMMdd}_{now:HHmmss}{BackupFileExtension}";
            }
        }
        /// <summary>
        /// Obsluha zalohy databaze. Vytvori zalohu a smaze starsi zalohy podle nastaveni
        /// </summary>
        public async Task<BackupResultPath> CreateBackup()
        {
            Company company = CompanyCacheProvider.ActiveCompany;
            Settings settings = CompanyCacheProvider.Settings;

            string dbPath = ContainerProvider.Resolve<IActiveDatabasePathProvider<ICompanyDatabase>>().Path;

            BackupSecurePassword backupPassword = null;
            // The backup password is loaded only when a company is active; otherwise null reaches
            // ZipFile.
            if (company != null)
            {
                backupPassword = await ContainerProvider
                    .Resolve<ISecureStorageService>()
                    .LoadBackupPasswordAsync(ContainerProvider.Resolve<IActiveCompanyUnitCache>().ActiveCompanyUnit.Id);
            }

            IFileService fileService = DependencyService.Get<IFileService>();
            // The name is read once because the property uses the current time on every read; the
            // zip and the copy must share one name.
            string backupFileName = BackupFileName;
            ISingletonConnectionProvider<ICompanyDatabase> companyDbConnectionProvider =
                    ContainerProvider.Resolve<ISingletonConnectionProvider<ICompanyDatabase>>();
            // The database file is zipped with its connection closed. The finally block reopens
            // the connection even when zipping throws.
            companyDbConnectionProvider.Close();
            string tempPath;
            try
            {
                // Zipping runs on a thread-pool thread; the final true argument is passed to
                // IFileService.ZipFile as is.
                tempPath = await Task.Run(async () =>
                    await fileService.ZipFile(
                        IoPath.GetDirectoryName(dbPath),
                        IoPath.GetFileName(dbPath),
                        fileService.TempPath,
                        backupFileName,
                        backupPassword?.Value,
                        true));

            }
            finally
            {
                companyDbConnectionProvider.EnsureOpenedConnection();
            }
            //Nakopiruj backup do zadaneho adresare (Dokumenty, atd.)
            BackupResultPath resultPath;

            try
            {
                // If copying throws, the finally block still removes the temp zip and the
                // exception propagates.
                resultPath = await CopyBackup(
                    tempPath,
                    GetCurrentBackupDir(),
                    settings?.BackupUri,
                    backupFileName);
            }
            finally
            {
                fileService.DeleteFromPath(tempPath);
            }

            try
            {
                // Pruning runs only for a non-test company whose settings enable DeleteBackups.
                // Its failures are logged and not rethrown, so a backup that was already copied is
                // still returned.
                if (company != null && !company.IsTestCompany && settings != null && settings.DeleteBackups)
                {
                    await DeleteOldBackups(
                        company.CashBoxName,
                        GetCurrentBackupDir(),
                        settings.BackupUri,
                        settings.BackupsToKeep);
                }
            }
            catch (Exception exception)
            {
                ExceptionService.LogException(exception);
            }

            return resultPath;
        }

        public abstract Task ShareBackup(BackupResultPath backupResultPath);

        /// <summary>
        /// Looks up the most recent backup time for a cash box at the given path or uri; null is a
        /// possible result.
        /// </summary>
        public abstract Task<DateTime?> GetTimeOfLastBackup(string cashboxName, string path, string uri);

        /// <summary>
        /// Smaze stare zalohy databaze nad zadany pocet zaloh k ponechani
        /// </summary>
        public abstract Task<int> DeleteOldBackups(string cashboxName, string path, string uri, int numberOfBackupsToKeep);

        public abstract string GetDefaultBackupDir();

        public abstract string GetCurrentBackupDir();

        /// <summary>
        /// Called after zipping with the temp file path, the current backup directory, the optional
        /// BackupUri from the settings and the shared file name.
        /// </summary>
        public abstract Task<BackupResultPath> CopyBackup(string sourcePath, string targetDir, string targetUri, string fileName);

        public abstract bool IsBackupDirEditable();

        public abstract bool IsDirectorySelectionEnabled();
    }
}
