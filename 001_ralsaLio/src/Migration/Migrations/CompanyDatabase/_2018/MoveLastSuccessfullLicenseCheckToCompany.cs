/*
 * Moves the last license check timestamp from Settings to Company and then rebuilds Settings from
 * the NewSettings shape. After adding Company.LastLicenseCheck, it copies each non-null Settings
 * value across as UTC ticks, matched by CompanyId. It then reads every Settings row into
 * NewSettings, drops the table, recreates it from NewSettings' attributes and reinserts the rows,
 * so any Settings column without a NewSettings property, such as LastSuccessfullLicenseCheck, is
 * dropped with its data. If Company already has the column, the early return skips the copy and
 * the rebuild.
 */
using System;
using SQLite;
using ralsaLio.Constants;
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2018
{
    [DatabaseMigration(2018_03_06_05)]
    public class MoveLastSuccessfullLicenseCheckToCompany : CompanyDatabaseMigrationBase
    {
        private const string CompanyTable = "Company";

        private const string SettingsTable = "Settings";

        private const string LastLicenseCheckColumn = "LastLicenseCheck";

        private const string IdColumn = "Id";

        public override void Up()
        {
            // pridame pripadne posledni sloupec
            // zbyle pridame vzdy (staly problem s migracemi, pokud se v nejake nerovnalo neco konkretniho jako je napr. null)
            var tableScript = Connection.GetCreateTableScript(CompanyTable);
            // Contains is a plain substring test on the table's CREATE statement, so any column
            // name that includes LastLicenseCheck counts as present.
            if (tableScript.Contains(LastLicenseCheckColumn))
            {
                return;
            }

            // This must come before the UPDATE loop, which writes into this column.
            Connection.Execute($"ALTER TABLE Company ADD COLUMN LastLicenseCheck bigint NULL;");

            // Only the two columns the copy needs are read. Rows with a NULL timestamp come back
            // with a null DateTime? and are skipped below.
            var settingsList = Connection
                .Query<OldSettings>($"SELECT CompanyId, LastSuccessfullLicenseCheck FROM Settings;");

            foreach (var setting in settingsList)
            {
                if (setting.LastSuccessfullLicenseCheck != null)
                {
                    // The stored value is treated as local time. SpecifyKind only relabels it
                    // without shifting the clock, and ToUniversalTime then converts it with the
                    // device's time zone, so 10:00 local at UTC+1 becomes 09:00 UTC.
                    setting.LastSuccessfullLicenseCheck = DateTime.SpecifyKind(setting.LastSuccessfullLicenseCheck.Value, DateTimeKind.Local);
                    setting.LastSuccessfullLicenseCheck = setting.LastSuccessfullLicenseCheck.Value.ToUniversalTime();
                    // The value goes in as a bigint count of 100-nanosecond ticks from
                    // DateTime.MinValue. The CompanyId is inlined as a quoted string literal.
                    Connection.Execute($"UPDATE Company " +
                        $"SET {LastLicenseCheckColumn} = {setting.LastSuccessfullLicenseCheck.Value.Ticks} " +
                        $"WHERE {IdColumn} = '{setting.CompanyId}';");
                }
            }

            // The full read has to happen before the drop, because the rows are rebuilt from this
            // list. Only columns that have a matching NewSettings property are carried into the
            // objects.
            var settingsTable = Connection.Query<NewSettings>($"SELECT * FROM Settings;");
            Connection.DropTable(SettingsTable);
            // CreateTable builds the schema from NewSettings' attributes: Id becomes the primary
            // key and MaxLength sets the text sizes. The property list of NewSettings therefore
            // defines the rebuilt Settings table.
            Connection.CreateTable<NewSettings>();
            foreach ( var setting in settingsTable )
            {
                // Each row is written back with its original Id.
                Connection.Insert(setting);
            }
        }

        private class OldSettings
        {
            public Guid CompanyId { get; set; }
            public DateTime? LastSuccessfullLicenseCheck { get; set; }
        }

        /// <summary>
        /// The Table attribute maps this private class to the Settings table name for Query,
        /// CreateTable and Insert, even though the class has a different name.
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
            public SyncTypeEnum SyncType { get; set; }
            public Guid DeviceId { get; set; }
            public bool IsDocumentSendImmediately { get; set; }
            public int PackageSynchronizationType { get; set; }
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
            public bool DeleteBackups { get; set; }
            public int BackupsToKeep { get; set; }
        }
    }
}
