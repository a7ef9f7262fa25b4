/*
 * Adds a NOT NULL VatCalculationMethod column to Document. It then sets the column on every row to
 * 2 when the document Date is at or after a fixed cutoff, and to 1 before it.
 */
using Velsara.Common.Migration;
using System;

namespace ralsaLio.Migration.Migrations
{
    [DatabaseMigration(2019052000)]
    public class AddVatCalculationMethodColumnToDocument : DatabaseMigrationBase
    {
        private const string DocumentTable = "Document";
        private const string VatCalculationMethodColumn = "VatCalculationMethod";

        public override void Up()
        {
            Connection.Execute($"ALTER TABLE Document ADD COLUMN VatCalculationMethod integer NOT NULL DEFAULT 0;");

            // The cutoff is midnight in the device's local zone; its UtcTicks are compared
            // numerically with the stored Date.
            var date = new DateTimeOffset(new DateTime(2019, 10, 1, 0, 0, 0, DateTimeKind.Local));
            var updateCommand = $"UPDATE {DocumentTable} SET {VatCalculationMethodColumn} = CASE WHEN Date >= {date.UtcTicks} THEN 2 ELSE 1 END;";
            Connection.Execute(updateCommand);
        }
    }
}
