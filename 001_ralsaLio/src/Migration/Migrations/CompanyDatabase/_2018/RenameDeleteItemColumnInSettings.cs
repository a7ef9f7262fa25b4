/*
 * Renames the DeleteItem column of Settings to DeleteRecords by rebuilding the table. Up reads
 * every row into NewSettings, with DeleteItem also selected under the alias DeleteRecords, then
 * drops the table, recreates it from the class and inserts the rows back. DeleteItem has no
 * property, so its value survives only through the alias.
 */
using System;
using Velsara.Common.Migration;
using SQLite;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2018
{
    [DatabaseMigration(2018052100)]
    public class RenameDeleteItemColumnInSettings : CompanyDatabaseMigrationBase
    {
        #region private constants

        private const string SettingsTable = "Settings";

        #endregion

        #region override methods

        public override void Up()
        {
            // The alias adds a DeleteRecords column to the result, which Query maps to the
            // property of that name. The original DeleteItem column in the result has no property
            // and is ignored.
            var oldSettings = Connection.Query<NewSettings>("SELECT *, DeleteItem AS DeleteRecords FROM Settings;");

            Connection.DropTable(SettingsTable);

            // The recreated columns take their definitions from NewSettings' types and attributes,
            // not from the ALTER statements that first added them. The NOT NULL and DEFAULT
            // clauses from those statements are therefore not carried over by this rebuild.
            Connection.CreateTable<NewSettings>();

            foreach (var item in oldSettings)
            {
                // Each row goes back with the same Id and values, so RestrictionsHash stays paired
                // with the flags it was computed from.
                Connection.Insert(item);
            }
        }

        #endregion

        #region nested classes

        /// <summary>
        /// Mirrors Settings after the restriction and restrictions-hash migrations. Columns added
        /// by later migrations, such as DeleteSynchronizedDocuments, are not part of it.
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

            public Constants.SyncTypeEnum SyncType { get; set; }

            public Guid DeviceId { get; set; }

            public bool IsDocumentSendImmediately { get; set; }

            /// <summary>
            /// IsPackageSecured and the backup and restriction properties below must be listed
            /// here, or the rebuild would drop their columns.
            /// </summary>
            public bool IsPackageSecured { get; set; }

            public bool IsEetUsed { get; set; }

            public DateTime EetUsedFrom { get; set; }

            [MaxLength(50)]
            public string EetCertificateAlias { get; set; }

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

            public string BackupUri { get; set; }

            public bool DeleteBackups { get; set; }

            public int BackupsToKeep { get; set; }

            public bool BackupBeforeSync { get; set; }

            public bool LockPin { get; set; }

            public bool Administration { get; set; }

            public string AdministrationPass { get; set; }

            public bool ChangePrice { get; set; }

            public bool TextItems { get; set; }

            public bool DelayedDocument { get; set; }

            public bool ChangeEet { get; set; }

            /// <summary>
            /// Holds the former DeleteItem value. The hash input in
            /// AddRestrictionsHashColumnToSettings joins flag values without their names, so the
            /// rename does not change what the stored hash covers.
            /// </summary>
            public bool DeleteRecords { get; set; }

            public bool ExportXml { get; set; }

            public bool CreateBackup { get; set; }

            public bool RestoreBackup { get; set; }

            /// <summary>
            /// Copied as stored, not recomputed.
            /// </summary>
            public string RestrictionsHash { get; set; }
        }

        #endregion
    }
}
