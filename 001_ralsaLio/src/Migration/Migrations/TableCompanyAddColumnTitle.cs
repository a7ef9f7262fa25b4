/*
 * Adds a CompanyAffix varchar(7) column to the Company table, checking the table's create script
 * first so the column is added only when absent.
 */
using System;
using System.Linq;
using SQLite;
using Velsara.Common.Extensions;
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations
{
    [DatabaseMigration(2017041901)]
    public class TableCompanyAddColumnTitle : DatabaseMigrationBase
    {
        public override void Up()
        {
            var tableSchema = Connection.GetCreateTableScript("Company");

            // This is a substring test on the whole script, so the name appearing anywhere in it
            // counts as present.
            if (tableSchema.Contains("CompanyAffix"))
            {
                return;
            }

            Connection.Execute("ALTER TABLE Company ADD COLUMN CompanyAffix varchar(7);");
        }      
    }
}
