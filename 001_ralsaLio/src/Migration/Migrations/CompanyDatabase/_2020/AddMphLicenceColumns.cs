using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2020
{
    /// <summary>
    /// Add MphVariant and LicenceOrigin columns to Company table
    /// </summary>
    [DatabaseMigration(2020090200)]
    public class AddMphLicenceColumns : CompanyDatabaseMigrationBase
    {
        /// <inheritdoc />
        public override void Up()
        {
            // The IfNotExists variants let this run on databases that already have the columns;
            // existing rows get 0.
            AddColumnIfNotExists("Company", "MphVariant", "integer NOT NULL DEFAULT 0");
            AddColumnIfNotExists("Company", "LicenceOrigin", "integer NOT NULL DEFAULT 0");
        }
    }
}
