/*
 * Adds two integer flags, IsCenterUsed and IsOperationUsed, to Settings; each is NOT NULL with
 * default 1.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2019
{
    /// <summary>
    /// Add column IsCenterUsed and IsOperationUsed into Settings
    /// </summary>
    [DatabaseMigration(2019070800)]
    public class AddIsCenterAndOperationUsedColumns : CompanyDatabaseMigrationBase
    {
        private const string TableSettings = "Settings";

        /// <inheritdoc />
        public override void Up()
        {
            // A NOT NULL column needs a DEFAULT before it can be added to a table with rows, and
            // default 1 switches the flag on for those rows.
            Connection.Execute("ALTER TABLE Settings ADD COLUMN IsCenterUsed integer NOT NULL DEFAULT 1;");
            Connection.Execute("ALTER TABLE Settings ADD COLUMN IsOperationUsed integer NOT NULL DEFAULT 1;");
        }
    }
}
