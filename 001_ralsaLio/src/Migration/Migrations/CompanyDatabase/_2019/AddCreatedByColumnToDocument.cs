/*
 * Adds a nullable CreatedBy column to Document, sized varchar(36) like the Id columns in these
 * tables.
 */
using Velsara.Common.Migration;


namespace ralsaLio.Migration.Migrations.CompanyDatabase._2019
{
    /// <summary>
    /// Add CreatedBy column to Document
    /// </summary>
    [DatabaseMigration(2019021300)]
    public class AddCreatedByColumnToDocument : CompanyDatabaseMigrationBase
    {
        /// <inheritdoc />
        public override void Up()
        {
            // Rows that already exist keep NULL here.
            Connection.Execute("ALTER TABLE Document ADD COLUMN CreatedBy varchar(36) NULL;");
        }
    }
}
