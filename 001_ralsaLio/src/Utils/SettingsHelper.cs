using ralsaLio.Models;
using ralsaLio.Resources;
using ralsaLio.Services;
using Velsara.Terminals.Enums;
using Xamarin.Forms;

namespace ralsaLio.Utils
{
    /// <summary>
    /// Default values of a company's settings, as the settings table gives them to a new row, and
    /// the copy of the accounting program's restrictions into the settings.
    /// </summary>
    public static class SettingsHelper
    {
        public const int DefaultDeleteDocumentsDayLimit = 999;

        /// <summary>
        /// Also the largest number of backups that may be kept.
        /// </summary>
        public const int DefaultNumberOfBackupsToKeep = 999;

        /// <summary>
        /// New settings with the table's default values; the cash box name becomes the EET cash
        /// register id. The default restrictions are signed with their hash, as imported ones are.
        /// </summary>
        public static Settings GetDefaultSettings(string cashBoxName)
        {
            var settings = new Settings
            {
                EetCashRegisterId = cashBoxName,
                SaleVoucherItemText = Strings.Item,
                IsStockItemChildPrintingAllowed = true,
                DeleteDocumentsDayLimit = DefaultDeleteDocumentsDayLimit,
                BackupsToKeep = DefaultNumberOfBackupsToKeep,
                BackupBeforeSync = true,
                BackupDirectory = DependencyService.Get<BackupServiceBase>().GetDefaultBackupDir(),
                PaymentTerminalType = PaymentTerminalTypeEnum.IngenicoCsob,
                ChangePrice = true,
                TextItems = true,
                DelayedDocument = true,
                AgendaHistory = true,
                ChangeEet = true,
                DeleteRecords = true,
                ExportXml = true,
                CreateBackup = true,
                RestoreBackup = true,
                CanCreateIssueSlip = true
            };
            settings.RestrictionsHash = settings.GetRestrictionsHashAsString();

            return settings;
        }

        /// <summary>
        /// Copies the restrictions and their hash as they came, so the hash still decides whether
        /// they are trusted.
        /// </summary>
        public static void CopyPohodaRestrictions(Settings settings, Settings restrictions)
        {
            settings.LockPin = restrictions.LockPin;
            settings.Administration = restrictions.Administration;
            settings.AdministrationPass = restrictions.AdministrationPass;
            settings.CreateCustomer = restrictions.CreateCustomer;
            settings.ChangePrice = restrictions.ChangePrice;
            settings.TextItems = restrictions.TextItems;
            settings.DepositsWithdrawals = restrictions.DepositsWithdrawals;
            settings.DelayedDocument = restrictions.DelayedDocument;
            settings.AgendaHistory = restrictions.AgendaHistory;
            settings.ChangeEet = restrictions.ChangeEet;
            settings.DeleteRecords = restrictions.DeleteRecords;
            settings.ExportXml = restrictions.ExportXml;
            settings.CreateBackup = restrictions.CreateBackup;
            settings.RestoreBackup = restrictions.RestoreBackup;
            settings.CreateCashRegisterDoc = restrictions.CreateCashRegisterDoc;
            settings.AccountDayByDay = restrictions.AccountDayByDay;
            settings.CanDoDiffExport = restrictions.CanDoDiffExport;
            settings.CanCreateIssueSlip = restrictions.CanCreateIssueSlip;
            settings.RestrictionsHash = restrictions.RestrictionsHash;
        }
    }
}
