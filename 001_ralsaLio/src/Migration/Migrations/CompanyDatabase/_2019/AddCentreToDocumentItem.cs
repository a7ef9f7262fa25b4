using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2019
{
    /// <summary>
    /// Add Centre column to DocumentItem table
    /// </summary>
    [DatabaseMigration(2019013100)]
    public class AddCentreToDocumentItem : CompanyDatabaseMigrationBase
    {
        /// <inheritdoc />
        public override void Up()
        {
            // Nullable with no default, so existing items read as NULL.
            Connection.Execute("ALTER TABLE DocumentItem ADD COLUMN Centre integer NULL;");
        }
    }
}
