/*
 * Implements Android backup handling: it copies a backup into a plain directory or a content URI,
 * finds a cashbox's newest backup, deletes old ones and shares a backup through a chooser. Each
 * file-system method prefers a non-empty URI string and otherwise falls back to the plain path,
 * handing the work to a new DroidFileService. Backup files are picked out by backupFileNameFilter.
 * CopyBackup returns a DroidBackupResultPath, which ShareBackup later casts back to reach its URI.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System;
using Android.Content;
using AndroidX.DocumentFile.Provider;
using Android.Net;
using Plugin.CurrentActivity;
using Android.Database;
using Android.Provider;
using ralsaLio.Droid.Utils;
using ralsaLio.Services;
using ralsaLio.Utils;
using Xamarin.Forms.Internals;
using Xamarin.Essentials;

namespace ralsaLio.Droid.Services
{
    /// <inheritdoc />
    public class DroidBackupService : BackupServiceBase
    {
        /// <summary>
        /// Set as the share intent's type, so the chooser can list apps that accept arbitrary
        /// binary files.
        /// </summary>
        private string MimeType => "application/octet-stream";

        /// <inheritdoc />
        /// <remarks>Droidím řešení: Vytvoří se obsah nad cestou, který dovolí android.</remarks>
        public override Task ShareBackup(BackupResultPath backupResultPath)
        {
            Android.Net.Uri? uri;
            try
            {
                // The cast needs the DroidBackupResultPath built by CopyBackup; any other subtype
                // throws InvalidCastException, which is not caught here.
                uri = ((DroidBackupResultPath)backupResultPath).BackupUri;
                uri = DroidFileService.GetContentUri(uri);
            }
            catch (Java.Lang.NullPointerException)
            {
                // If converting the stored URI raises a Java NullPointerException, a content URI
                // is built from the plain backup path instead.
                uri = DroidFileService.GetContentUri(backupResultPath.BackupPath);
            }

            // The recipient is the active company's email and may be null, in which case
            // ShareHelper adds no recipient.
            var content = new EmailContainer
            {
                To = CompanyCacheProvider.ActiveCompany?.Email,
                Subject = "Záloha databáze " + Path.GetFileName(backupResultPath.BackupPath)
            };
            
            ShareHelper.Share(uri, MimeType, content);

            return Task.CompletedTask;
        }

        /// <summary>
        /// Metoda, která na základě datumu poslední úpravy vrátí datum a čas poslední zálohy.
        /// </summary>
        /// <returns>Datum posledního datumu modifikace, při chybě NULL.</returns>
        public override Task<DateTime?> GetTimeOfLastBackup(string cashboxName, string path, string uri )
        {
            // Stays empty unless a listing succeeds, so both locations empty or any error gives a
            // null result.
            var dateList = new List<DateTime>();
            var _fileService = new DroidFileService();
            Func<string, bool> backupFilter = (fileName) => backupFileNameFilter(fileName, cashboxName);

            try
            {
                // A non-empty URI takes priority over the path, and with both empty nothing is
                // listed.
                if (string.IsNullOrEmpty(uri))
                {
                    if (!string.IsNullOrEmpty(path))
                    {
                        // The plain path is wrapped as a file-backed DocumentFile, so the same
                        // listing code serves both sources.
                        var documentFile = DocumentFile.FromFile(new Java.IO.File(path));
                        dateList = _fileService.GetLastModificationTimesOfFiles(documentFile, backupFilter);
                    }
                }
                else
                {
                    var backupUri = Android.Net.Uri.Parse(uri);
                    dateList = _fileService.GetLastModificationTimesOfFiles(backupUri, backupFilter);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, and the caller gets null as though no backup
                // existed.
                ExceptionService.LogException(ex);
            }
            
            // Example: matching files modified at t1 < t2 yield t2; no matching file yields null.
            return Task.FromResult(dateList.Any() ? dateList.Max() : (DateTime?) null);
        }

        /// <inheritdoc/>
        public override async Task<int> DeleteOldBackups(string cashboxName, string path, string uri, int numberOfBackupsToKeep)
        {
            // Assigned inside the Task.Run lambda and read after the await; it stays 0 when
            // neither location is given.
            int numberOfDeletedBackups = 0;

            // Runs on a thread-pool thread with the same URI-first choice; unlike
            // GetTimeOfLastBackup, exceptions are not caught and surface through the await.
            await Task.Run(() =>
            {
                var _fileService = new DroidFileService();
                Func<string, bool> backupFilter = (fileName) => backupFileNameFilter(fileName, cashboxName);
                if (string.IsNullOrEmpty(uri))
                {
                    if (!string.IsNullOrEmpty(path))
                    {
                        var documentFile = DocumentFile.FromFile(new Java.IO.File(path));
                        numberOfDeletedBackups = _fileService.DeleteFilesOnDocumentFileDir(documentFile, backupFilter, numberOfBackupsToKeep);
                    }
                }
                else
                {
                    var backupUri = Android.Net.Uri.Parse(uri);
                    numberOfDeletedBackups = _fileService.DeleteFilesOnUri(backupUri, backupFilter, numberOfBackupsToKeep);
                }
            });

            return numberOfDeletedBackups;
        }

        public override string GetDefaultBackupDir()
        {
            return System.IO.Path.Combine(FileStorageHelper.GetExternalStorageDocumentsPath(), DefaultBackupSubdir);
        }

        public override string GetCurrentBackupDir()
        {
            // A null settings object and an empty stored directory both fall back to the default.
            var backupDir = CompanyCacheProvider.Settings?.BackupDirectory;
            if (string.IsNullOrEmpty(backupDir))
            {
                backupDir = this.GetDefaultBackupDir();
            }

            return backupDir;
        }

        public override Task<BackupResultPath> CopyBackup(string sourcePath, string targetDir, string targetUri, string fileName)
        {
            // Combined even when copying to a URI, so the result always carries a path whose file
            // name ShareBackup puts in the subject.
            var backupPath = System.IO.Path.Combine(targetDir, fileName);
            Android.Net.Uri? backupUri;

            if (string.IsNullOrEmpty(targetUri))
            {
                var directory = new Java.IO.File(targetDir);
                var documentFile = DocumentFile.FromFile(directory);
                // A missing target folder is created only when its parent is an existing
                // directory; otherwise the non-directory DocumentFile is passed on as it is.
                if (!documentFile.IsDirectory)
                {
                    if (directory.ParentFile?.IsDirectory ?? false)
                    {
                        var parentDocumentFile = DocumentFile.FromFile(directory.ParentFile);
                        documentFile = parentDocumentFile.CreateDirectory(documentFile.Name);   //vytvoření nové složky na provedení zálohy
                    }
                }
                var _fileService = new DroidFileService();
                backupUri = _fileService.CopyFileToDocumentFileDirectory(sourcePath,backupPath, documentFile);
            }
            else
            {
                var contentUri = Android.Net.Uri.Parse(targetUri);
                var _fileService = new DroidFileService();
                backupUri = _fileService.CopyFileToUri(sourcePath, backupPath, contentUri);
            }

            // BackupUri holds whatever the file service returned, and ShareBackup tries it before
            // BackupPath.
            return Task.FromResult((BackupResultPath)new DroidBackupResultPath
            {
                BackupPath = backupPath,
                BackupUri = backupUri
            });
        }

        public override bool IsBackupDirEditable()
        {
            return !this.IsDirectorySelectionEnabled();
        }

        public override bool IsDirectorySelectionEnabled()
        {
            // Directory selection is offered from API level 21, where Android's document-tree
            // picker exists; below that the path is typed in.
            return (int)Android.OS.Build.VERSION.SdkInt >= 21;
        }

        /// <summary>
        /// Prefix and extension match is case sensitive. The prefix ends with the underscore of
        /// BackupFileName, so "Kasa1" does not match "Kasa10..." files.
        /// </summary>
        readonly Func<string,string,bool> backupFileNameFilter = (fileName,cashboxName) =>
            fileName.StartsWith(cashboxName + "_") &&
            fileName.EndsWith(BackupFileExtension);
    }


}
