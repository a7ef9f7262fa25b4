/*
 * Adds the IsIssuedEmailPrinted flag to Settings through AddColumn.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2020
{
    /// <summary>
    /// Add IsIssuedEmailPrinted to Settings table
    /// </summary>
    [DatabaseMigration(2020102900)]
    public class AddIsIssuedEmailPrintedToSettings : CompanyDatabaseMigrationBase
    {
        /// <inheritdoc />
        public override void Up()
        {
            // Uses AddColumn, not AddColumnIfNotExists, so the column must be absent; DEFAULT 0
            // fills existing rows.
            AddColumn("Settings", "IsIssuedEmailPrinted", "integer NOT NULL DEFAULT 0");
        }
    }
}
