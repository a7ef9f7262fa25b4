/*
 * Adds a nullable integer Centre column to the Document table, leaving it NULL in every existing
 * row.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2018
{
    [Velsara.Common.Migration.DatabaseMigration(2018032200)]
    public class AddCentreColumnToDocument : CompanyDatabaseMigrationBase
    {
        public override void Up()
        {
            Connection.Execute("ALTER TABLE Document ADD COLUMN Centre integer NULL;");
        }
    }
}
