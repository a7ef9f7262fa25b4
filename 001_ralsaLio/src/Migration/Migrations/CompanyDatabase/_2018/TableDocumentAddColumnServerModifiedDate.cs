/*
 * Adds a nullable datetime ServerModifiedDate column to Document unless the table already has one.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2018
{
    [DatabaseMigration(2018062900)]
    public class TableDocumentAddColumnServerModifiedDate : CompanyDatabaseMigrationBase
    {
        #region public methods

        public override void Up()
        {
            // A substring test on the CREATE TABLE text, so a second run returns here instead of
            // failing on a duplicate column.
            if (Connection.GetCreateTableScript("Document").Contains("ServerModifiedDate"))
            {
                return;
            }

            Connection.Execute($"ALTER TABLE Document ADD COLUMN ServerModifiedDate datetime;");
        }

        #endregion
    }
}
