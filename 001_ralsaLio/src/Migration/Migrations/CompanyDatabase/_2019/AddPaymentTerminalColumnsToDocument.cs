/*
 * Adds PaymentTerminalStatus, VariableSymbol and PaymentNote to Document with three ALTER TABLE
 * statements.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2019
{
    /// <summary>
    /// Add PaymentTerminalStatus, VariableSymbol and PaymentNote columns into Document table
    /// </summary>
    [DatabaseMigration(2019051500)]
    public class AddPaymentTerminalColumnsToDocument : CompanyDatabaseMigrationBase
    {
        private const string DocumentTable = "Document";

        /// <inheritdoc />
        public override void Up()
        {
            // PaymentTerminalStatus is NOT NULL, so it carries DEFAULT 0 to fill existing rows;
            // the two text columns that follow are nullable and start as NULL.
            Connection.Execute("ALTER TABLE Document ADD COLUMN PaymentTerminalStatus integer NOT NULL DEFAULT 0;");
            Connection.Execute("ALTER TABLE Document ADD COLUMN VariableSymbol varchar(20) NULL;");
            Connection.Execute("ALTER TABLE Document ADD COLUMN PaymentNote varchar(255) NULL;");
        }
    }
}
