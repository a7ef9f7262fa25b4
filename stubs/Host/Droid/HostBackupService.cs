// Stands in for 002's DroidBackupService: backups are copied into a folder (the phone's folder
// picked through the storage framework is a plain folder here), the newest are kept, and sharing
// a backup shows where it lies and to whom it would be mailed.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Host.Platform;
using ralsaLio.Services;
using ralsaLio.Utils;

namespace Host.Droid
{
    public class HostBackupService : BackupServiceBase
    {
        public override Task ShareBackup(BackupResultPath backupResultPath)
        {
            string to = CompanyCacheProvider.ActiveCompany?.Email;
            HeadlessPlatform.Notify("share " + backupResultPath.BackupPath
                + (string.IsNullOrWhiteSpace(to) ? string.Empty : " to " + to)
                + ", subject \"Záloha databáze " + Path.GetFileName(backupResultPath.BackupPath) + "\"");
            return Task.CompletedTask;
        }

        /// <summary>
        /// The newest write time of this cash box's backups in the folder (the address, when set,
        /// is the folder); null when there are none or the folder cannot be read.
        /// </summary>
        public override Task<DateTime?> GetTimeOfLastBackup(string cashboxName, string path, string uri)
        {
            try
            {
                string[] backups = this.Backups(cashboxName, string.IsNullOrEmpty(uri) ? path : uri);
                return Task.FromResult(backups.Any() ? backups.Max(File.GetLastWriteTime) : (DateTime?)null);
            }
            catch (Exception ex)
            {
                ExceptionService.LogException(ex);
                return Task.FromResult<DateTime?>(null);
            }
        }

        /// <summary>
        /// Keeps the newest backups and deletes the older; returns how many were deleted.
        /// </summary>
        public override async Task<int> DeleteOldBackups(string cashboxName, string path, string uri, int numberOfBackupsToKeep)
        {
            return await Task.Run(() =>
            {
                string[] old = this.Backups(cashboxName, string.IsNullOrEmpty(uri) ? path : uri)
                    .OrderBy(File.GetLastWriteTime)
                    .SkipLast(numberOfBackupsToKeep)
                    .ToArray();
                foreach (string file in old)
                {
                    File.Delete(file);
                }

                return old.Length;
            });
        }

        public override string GetDefaultBackupDir()
        {
            return Path.Combine(new HostFileService().DocumentsPath, DefaultBackupSubdir);
        }

        public override string GetCurrentBackupDir()
        {
            string backupDir = CompanyCacheProvider.Settings?.BackupDirectory;
            if (string.IsNullOrEmpty(backupDir))
            {
                backupDir = this.GetDefaultBackupDir();
            }

            return backupDir;
        }

        /// <summary>
        /// A missing target folder is made when its parent exists; the address, when set, is the
        /// folder.
        /// </summary>
        public override Task<BackupResultPath> CopyBackup(string sourcePath, string targetDir, string targetUri, string fileName)
        {
            string directory = string.IsNullOrEmpty(targetUri) ? targetDir : targetUri;
            if (!Directory.Exists(directory) && Directory.Exists(Path.GetDirectoryName(directory)))
            {
                Directory.CreateDirectory(directory);
            }

            if (!Directory.Exists(directory))
            {
                throw new Exception(string.Format(ralsaLio.Resources.Strings.BackupDirNotFound, directory));
            }

            string backupPath = Path.Combine(directory, fileName);
            File.Copy(sourcePath, backupPath);
            return Task.FromResult(new BackupResultPath { BackupPath = backupPath });
        }

        public override bool IsBackupDirEditable()
        {
            return !this.IsDirectorySelectionEnabled();
        }

        public override bool IsDirectorySelectionEnabled()
        {
            return true;
        }

        /// <summary>
        /// Files named by the cash box's prefix, up to BackupFileName's underscore, with the backup
        /// extension (case sensitive).
        /// </summary>
        private string[] Backups(string cashboxName, string directory)
        {
            if (string.IsNullOrEmpty(directory) || !Directory.Exists(directory))
            {
                return new string[0];
            }

            return Directory.GetFiles(directory)
                .Where(file => Path.GetFileName(file).StartsWith(cashboxName + "_") && file.EndsWith(BackupFileExtension))
                .ToArray();
        }
    }
}
