/*
 * Adds IsEetUsed and EetUsedFrom to Settings and seeds them from existing data. The flag is turned
 * on when any document already has a non-zero EetStatus, and the start date is a fixed value.
 */
using System;
using Velsara.Common.Migration;
using ralsaLio.Eet;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2017
{
    [DatabaseMigration(2017010200)]
    public class TableSettingsAndColumnIsEetUsedAndEetUsedFrom : CompanyDatabaseMigrationBase
    {
        public override void Up()
        {
            if (this.Connection.GetCreateTableScript("Settings").Contains("IsEetUsed")) { return; }
            this.Connection.Execute("ALTER TABLE Settings ADD COLUMN IsEetUsed integer NOT NULL DEFAULT 0;");
            this.Connection.Execute("ALTER TABLE Settings ADD COLUMN EetUsedFrom datetime NULL;");

            // ExecuteScalar returns the first matching Id, or null when no row matches; null or
            // empty gives 0, and any Id gives 1.
            int eetSendTransactions = string.IsNullOrEmpty(this.Connection.ExecuteScalar<string>("SELECT Id FROM Document WHERE EetStatus <> 0 LIMIT 1")) ? 0 : 1;
            DateTime eetUseFrom = new DateTime(2016, 12, 1);
            // The date is bound as a parameter, so it is stored in the ORM's own date form whatever
            // the device's locale.
            string sql = string.Format("UPDATE Settings SET IsEetUsed = {0}, EetUsedFrom = ?", eetSendTransactions);
            // There is no WHERE clause, so every Settings row receives the same flag and date.
            this.Connection.Execute(sql, eetUseFrom);
        }
    }
}
