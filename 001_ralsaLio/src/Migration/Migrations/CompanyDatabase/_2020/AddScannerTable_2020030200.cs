/*
 * Creates a Scanner table. On Android only, it moves the broadcast scanner fields from the first
 * Settings row into that table as one JSON row of type Broadcast. The two Settings scanner columns
 * are then dropped on every platform, so on other platforms their values are discarded.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using Velsara.Common.Migration;
using Xamarin.Forms;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2020
{
    [DatabaseMigration(2020030200)]
    public class AddScannerTable_2020030200 : CompanyDatabaseMigrationBase
    {
        private const string settingsTableName = "Settings";
        private const string scannerTableName = "Scanner";

        /// <summary>
        /// Must name the same columns that the SELECT in
        /// CopyBroadcastScannerSettingsForAndroidPlatform reads.
        /// </summary>
        private const string scannerColumns = "ScannerBroadcast, ScannerDataField";
        private const string scannerTableColumns = "Id, Type, JsonSettings";

        private const string scannerTableCreationScript =
            "CREATE TABLE \"Scanner\" (\r\n\"Type\" integer ,\r\n\"JsonSettings\" varchar ,\r\n\"Id\" varchar(36) primary key not null )";
        public override void Up()
        {
            CreateTableIfNotExists(scannerTableName, scannerTableCreationScript);
            CopyBroadcastScannerSettingsForAndroidPlatform();
            // The "ScannerBroadcast, ScannerDataField" list is split into one array element per
            // column name.
            DropColumns(settingsTableName, scannerColumns.Split(',').Select(c => c.Trim()).ToArray());
        }

        private void CopyBroadcastScannerSettingsForAndroidPlatform()
        {
            if (Device.RuntimePlatform != Device.Android)
            {
                return;
            }

            // Only the first Settings row is used; with no rows the method returns and inserts
            // nothing.
            var settings = Connection.Query<TmpBroadcastScanner>("SELECT ScannerBroadcast, ScannerDataField FROM Settings").FirstOrDefault();

            if (settings == null)
            {
                return;
            }

            // The JSON uses the two property names as keys, e.g.
            // {"ScannerBroadcast":"a","ScannerDataField":"b"}.
            var serializedScanner = JsonConvert.SerializeObject(settings); //currently only one scanner is supported
            var scannerId = Guid.NewGuid().ToString();
            // Values bind in the order of scannerTableColumns: the new Guid as text, the enum as
            // an integer, then the JSON.
            Connection.Execute($"INSERT INTO {scannerTableName} ({scannerTableColumns}) VALUES (?, ?, ?)", scannerId, (int)Constants.ScannerTypeEnum.Broadcast, serializedScanner);
        }

        private class TmpBroadcastScanner
        {
            public string ScannerBroadcast { get; set; }

            public string ScannerDataField { get; set; }
        }
    }
}
