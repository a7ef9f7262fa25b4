/*
 * Rebuilds the Settings table from the columns declared on NewSettings. Up reads every row into
 * NewSettings objects, drops the table, lets SQLite-net create it again from the class and inserts
 * the saved rows. Any column of the old table without a matching property is not read, so it
 * disappears with the drop.
 */
using System;
using SQLite;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2018
{
    [Velsara.Common.Migration.DatabaseMigration(2018031900)]
    public class RemovePackageSynchronizationTypeFromSettings : CompanyDatabaseMigrationBase
    {
        #region private constants

        private const string SettingsTable = "Settings";

        #endregion

        #region override methods

        public override void Up()
        {
            // Query maps columns to properties by name and ignores extra columns, so the old
            // values of every kept column survive in this list.
            var oldSettings = Connection.Query<NewSettings>("SELECT * FROM Settings;");

            // The drop comes only after the query has returned, so the rows are held in memory for
            // the reinsert below.
            Connection.DropTable(SettingsTable);

            // The new schema comes from the property types and attributes: PrimaryKey on Id,
            // MaxLength on strings, and nullable types such as int? for the optional EET fields.
            Connection.CreateTable<NewSettings>();

            foreach (var item in oldSettings)
            {
                Connection.Insert(item);
            }
        }

        #endregion

        #region nested classes

        /// <summary>
        /// Describes Settings as of this migration. Columns such as BackupUri, IsPackageSecured and
        /// BackupBeforeSync are added by migrations with higher numbers and so are not listed.
        /// </summary>
        [Table("Settings")]
        private class NewSettings
        {
            [PrimaryKey]
            public Guid Id { get; set; }

            public Guid CompanyId { get; set; }

            public int DefaultVatRate { get; set; }

            [MaxLength(64)]
            public string SelectedPrinterName { get; set; }

            [MaxLength(20)]
            public string SelectedPrinterMacAddress { get; set; }

            public int SelectedPrinterType { get; set; }

            public int SelectedPrinterPort { get; set; }

            [MaxLength(15)]
            public string SelectedPrinterIp { get; set; }

            public int SelectedPrinterTcpPort { get; set; }

            public string SelectedPrinterSmbServer { get; set; }

            public string SelectedPrinterSmbShare { get; set; }

            public string SelectedPrinterSmbDomain { get; set; }

            public string SelectedPrinterSmbUser { get; set; }

            public string SelectedPrinterSmbPassword { get; set; }

            public bool IsAutomaticPrintAllowed { get; set; }

            public bool IsStockItemChildPrintingAllowed { get; set; }

            public bool IsPrintedWithoutDiacritic { get; set; }

            public int NumberOfCharsPrintedOnRow { get; set; }

            public int NumberOfAppendedLines { get; set; }

            public bool IsPaperCut { get; set; }

            public bool IsCashDrawerOpened { get; set; }

            public int TimeoutAfterPrint { get; set; }

            [MaxLength(50)]
            public string ServerUserName { get; set; }

            [MaxLength(50)]
            public string ServerPassword { get; set; }

            [MaxLength(50)]
            public string ServerAddress { get; set; }

            public int ServerPort { get; set; }

            /// <summary>
            /// SQLite-net stores an enum property as its integer value unless it is marked
            /// otherwise.
            /// </summary>
            public Constants.SyncTypeEnum SyncType { get; set; }

            public Guid DeviceId { get; set; }

            public bool IsDocumentSendImmediately { get; set; }

            public bool IsEetUsed { get; set; }

            public DateTime EetUsedFrom { get; set; }

            [MaxLength(50)]
            public string EetCertificateAlias { get; set; }

            /// <summary>
            /// The nullable EET settings keep NULL through the copy instead of being turned into 0
            /// or false.
            /// </summary>
            public int? EetBusinessPremisesId { get; set; }

            [MaxLength(20)]
            public string EetCashRegisterId { get; set; }

            public int? EetSaleMode { get; set; }

            public bool? EetIsVerificationSendingMode { get; set; }

            public int? EetTimeout { get; set; }
            
            public bool IsCheckPinAtStartup { get; set; }

            public bool IsApplicationLocked { get; set; }

            [MaxLength(50)]
            public string Pin { get; set; }

            public string SaleVoucherText { get; set; }

            public string SaleVoucherItemText { get; set; }

            public bool IsDocumentItemsGrouped { get; set; }

            public bool AllowNegativeStockQuantity { get; set; }

            public bool? AllowNegativeStockQuantityUser { get; set; }

            public bool DisplayNegativeStockItems { get; set; }

            public string ScannerBroadcast { get; set; }

            public string ScannerDataField { get; set; }

            public string BackupDirectory { get; set; }

            public bool DeleteBackups { get; set; }

            public int BackupsToKeep { get; set; }
        }

        #endregion
    }
}
