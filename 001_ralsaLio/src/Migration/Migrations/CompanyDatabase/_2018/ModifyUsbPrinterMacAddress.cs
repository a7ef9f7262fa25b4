/*
 * Shortens the stored printer address of every settings row whose SelectedPrinterPort is 1 by
 * cutting off the last colon and everything after it. Rows are read through the private
 * two-property Settings class, and each changed row then gets its own parameterized UPDATE keyed
 * by Id.
 */
using System;
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2018
{
    [DatabaseMigration(2018_03_06_00)]
    public class ModifyUsbPrinterMacAddress : CompanyDatabaseMigrationBase
    {
        public override void Up()
        {
            // upravit uz existujici zaznamy
            var settingsList = Connection.Query<Settings>("SELECT Id, " +
                                                          "SelectedPrinterMacAddress " +
                                                          "FROM Settings " +
                                                          "WHERE SelectedPrinterPort = 1;");
            foreach (var s in settingsList)
            {
                if (string.IsNullOrEmpty(s.SelectedPrinterMacAddress))
                {
                    continue;
                }

                var firstIndexOf = s.SelectedPrinterMacAddress.IndexOf(':');
                var lastIndexOf = s.SelectedPrinterMacAddress.LastIndexOf(':');
                // Values with no colon or with exactly one colon are left unchanged. For example,
                // "AB:CD" has its first and last colon at the same index and is skipped, while
                // "AB:CD:EF" has its last colon at 5 and becomes "AB:CD".
                if (lastIndexOf <= -1 || firstIndexOf == lastIndexOf)
                {
                    continue;
                }

                var newSelectedPrinterMacAddress = s.SelectedPrinterMacAddress.Substring(0, lastIndexOf);
                // nameof ties the SQL names to the private class, so its property names must match
                // the real Settings columns. The Id is passed as a string parameter.
                Connection.Execute($"UPDATE {nameof(Settings)} " +
                                   $"SET {nameof(Settings.SelectedPrinterMacAddress)} = ? " +
                                   $"WHERE {nameof(Settings.Id)} = ?;",
                                   newSelectedPrinterMacAddress,
                                   s.Id.ToString());
            }
        }

        private class Settings
        {
            public Guid Id { get; set; }
            public string SelectedPrinterMacAddress { get; set; }
        }
    }
}
