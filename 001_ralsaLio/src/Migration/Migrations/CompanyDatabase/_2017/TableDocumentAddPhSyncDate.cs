/*
 * Adds a nullable PhSyncDate datetime column to Document, skipping it when the table's create
 * script already contains that name, so a repeated run adds nothing.
 */
using SQLite;
using System;
using System.Linq;
using ralsaLio.UITests.Constants;
using ralsaLio.Eet;
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2017
{
    [DatabaseMigration(2017013100)]
    public class TableDocumentAddPhSyncDate : CompanyDatabaseMigrationBase
    {
        public override void Up()
        {
            if (this.Connection.GetCreateTableScript("Document").Contains("PhSyncDate")) { return; }

            this.Connection.Execute("ALTER TABLE Document ADD COLUMN PhSyncDate datetime NULL;");
        }
    }
}
