using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2019
{
    /// <summary>
    /// Add Terminal Erc Id column to Settings
    /// </summary>
    [DatabaseMigration(2019040800)]
    public class AddTerminalErcIdColumn : CompanyDatabaseMigrationBase
    {
        /// <inheritdoc />
        public override void Up()
        {
            // Nullable text of up to eight characters; existing rows read as NULL.
            Connection.Execute("ALTER TABLE Settings ADD COLUMN TerminalErcId varchar(8) NULL;");
        }
    }
}
