using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2019
{
    /// <summary>
    /// Add GlobalSettings table into the company database
    /// </summary>
    [DatabaseMigration(2019070300)]
    public class AddGlobalSettingsTable : CompanyDatabaseMigrationBase
    {
        /// <inheritdoc />
        public override void Up()
        {
        }
    }
}
