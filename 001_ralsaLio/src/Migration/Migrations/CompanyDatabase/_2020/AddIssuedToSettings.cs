using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2020
{
    /// <summary>
    /// Add Issued to Settings table
    /// </summary>
    [DatabaseMigration(2020102600)]
    public class AddIssuedToSettings : CompanyDatabaseMigrationBase
    {
        /// <inheritdoc />
        public override void Up()
        {
            // The new column is nullable with no default, so existing rows read as NULL.
            AddColumnIfNotExists("Settings", "Issued", "varchar(100)");
        }
    }
}
