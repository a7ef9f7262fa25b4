/*
 * Drives the app headlessly through HostRun with scripted taps and typed values on an opened unit
 * fixture, then checks the backup files it leaves and the databases it changes. Each test makes a
 * backup from the menu and asserts on the backup's file name, its zip contents or header, or what
 * a later restore puts back. SettingsValue reads or writes the unit's Settings table between runs,
 * so a value can be changed after the backup and checked again after the restore. Backup fails the
 * test unless exactly one correctly named file sits in the backup folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using ralsaLio.Database.Connections;
using ralsaLio.Models.GlobalDatabase.Tables;
using ralsaLio.Resources;
using ralsaLio.Tests.App;
using Xunit;

namespace ralsaLio.Tests.Jobs.Units
{
    /// <summary>
    /// BackupPage's backup of a unit (not the demo company, which the app does not back up), its
    /// restore from the menu and from the first page, and a backup password.
    /// </summary>
    public class BackupTests
    {
        /// <summary>
        /// Set as the backup password in the settings screen and typed again when restoring.
        /// </summary>
        private const string BackupPassword = "Zaloha-7";

        [Fact]
        public void BackupIsWrittenAndRestoredOverTheUnit()
        {
            using (var data = UnitsFixture.OpenedPackageUnit())
            {
                HostRun.Run(data.Path, "tap menu", "tap " + Strings.Backup, "tap btnBackupBackupPage", "tap " + Strings.Ok);
                string backup = Backup(data.Path);
                using (ZipArchive zip = ZipFile.OpenRead(backup))
                {
                    // A backup is a zip holding exactly one entry, named like the unit's company
                    // database file.
                    Assert.Equal(Path.GetFileName(CompanyUnitFixture.CompanyDatabase(data.Path)), zip.Entries.Single().FullName);
                }

                int backupsToKeep = SettingsValue(data.Path, "select BackupsToKeep from Settings");
                // Changed only after the backup was taken, so finding the old value again at the
                // end shows that the restore replaced the database with the backed-up one.
                SettingsValue(data.Path, "update Settings set BackupsToKeep = 77");
                List<string> screens = HostRun.Run(data.Path, "tap menu", "tap " + Strings.Backup, "tap btnRestoreBackupPage",
                    "type " + backup, "tap OK", "tap " + Strings.Ok);

                Assert.Contains("(RestoreResultPage)", screens[6]);
                Assert.Contains(string.Format(Strings.RestoreSuccessfullyCompleted, Path.GetFileName(backup)), screens[6]);
                Assert.Equal(backupsToKeep, SettingsValue(data.Path, "select BackupsToKeep from Settings"));
            }
        }

        [Fact]
        public void OldBackupsAreDeletedOnlyForThisCashBox()
        {
            using (var data = UnitsFixture.OpenedPackageUnit())
            {
                string folder = Directory.CreateDirectory(Path.Combine(data.Path, "Documents", "Zalohy")).FullName;
                // Another cash box whose name starts with this one's, backed up to the same folder.
                string otherCashBoxBackup = Path.Combine(folder, UnitsFixture.CashBoxName + "1_240305_140709.mkbackup");
                // Its name has "1" before the underscore, so it does not match the cash box name
                // plus underscore prefix that HostBackupService uses to pick this cash box's
                // backups.
                File.WriteAllText(otherCashBoxBackup, string.Empty);
                SettingsValue(data.Path, "update Settings set DeleteBackups = 1, BackupsToKeep = 1");

                HostRun.Run(data.Path, "tap menu", "tap " + Strings.Backup, "tap btnBackupBackupPage", "tap " + Strings.Ok);

                Assert.True(File.Exists(otherCashBoxBackup));
                // With one backup to keep and only one backup of this cash box, nothing is
                // deleted, leaving the new backup and the other cash box's file.
                Assert.Equal(2, Directory.GetFiles(folder).Length);
            }
        }

        [Fact]
        public void PasswordBackupIsAesEncryptedAndRestoredOnlyWithThePassword()
        {
            using (var data = UnitsFixture.OpenedPackageUnit())
            using (var newPhone = new CompanyUnitFixture.DataFolder())
            {
                HostRun.Run(data.Path, "tap menu", "tap " + Strings.Settings, "tap " + Strings.Backup, "tap " + Strings.BackupPasswordActivated,
                    "type " + Strings.Password + " " + BackupPassword, "type " + Strings.PasswordConfirm + " " + BackupPassword, "tap " + Strings.Save,
                    "tap menu", "tap " + Strings.Backup, "tap btnBackupBackupPage", "tap " + Strings.Ok);
                string backup = Backup(data.Path);
                byte[] header = File.ReadAllBytes(backup).Take(10).ToArray();
                // The local file header: flag bit 0 is "encrypted", method 99 is WinZip AES.
                Assert.Equal(1, header[6] & 1);
                Assert.Equal(99, BitConverter.ToUInt16(header, 8));

                // The first run gives a wrong password and then cancels; the second restores into
                // an empty data folder from the first page instead of the menu.
                List<string> refused = HostRun.Run(data.Path, "tap menu", "tap " + Strings.Backup, "tap btnRestoreBackupPage",
                    "type " + backup, "tap OK", "type wrong-password", "tap " + Strings.Ok, "tap " + Strings.Cancel);
                List<string> restored = HostRun.Run(newPhone.Path, "pick SyncTypePicker " + Strings.Backup2, "tap " + Strings.Continue, "tap " + Strings.Restore,
                    "type " + backup, "tap OK", "type " + BackupPassword, "tap " + Strings.Ok, "tap " + Strings.Ok);

                Assert.Contains(string.Format(Strings.EnterBackupPassword, Path.GetFileName(backup)), refused[5]);
                Assert.Contains(Strings.InvalidPassword2, refused[7]);
                Assert.Contains(Strings.RestoreNotCompleted, refused[8]);
                Assert.Contains("(CashBoxPage)", restored[8]);
                // The restored unit must be the only one registered in the new folder's global
                // database.
                using (var global = new DatabaseConnection(Path.Combine(newPhone.Path, "mk_global.sqlite")))
                {
                    Assert.Equal(UnitsFixture.CashBoxName, global.Table<CompanyUnit>().ToList().Single().CashBoxName);
                }
            }
        }

        /// <summary>
        /// The only backup in the unit's backup folder, named by the cash box and the time.
        /// </summary>
        private static string Backup(string dataDir)
        {
            string backup = Directory.GetFiles(Path.Combine(dataDir, "Documents", "Zalohy")).Single();
            // The name must be the cash box name, then two six-digit groups, each after an
            // underscore, then the .mkbackup extension.
            Assert.Matches(new Regex("^" + UnitsFixture.CashBoxName + @"_\d{6}_\d{6}\.mkbackup$"), Path.GetFileName(backup));
            return backup;
        }

        private static int SettingsValue(string dataDir, string sql)
        {
            using (var connection = new DatabaseConnection(CompanyUnitFixture.CompanyDatabase(dataDir)))
            {
                // Statements starting with "select" return their first value as an int; other
                // statements return the count of rows that Execute changed, which callers here
                // ignore.
                return sql.StartsWith("select") ? connection.ExecuteScalar<int>(sql) : connection.Execute(sql);
            }
        }
    }
}
