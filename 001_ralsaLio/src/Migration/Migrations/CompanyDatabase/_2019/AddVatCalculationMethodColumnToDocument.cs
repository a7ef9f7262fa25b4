using System;
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2019
{
    /// <summary>
    /// Add VatCalculationMethod column into Document table
    /// </summary>
    [DatabaseMigration(2019052000)]
    public class AddVatCalculationMethodColumnToDocument : CompanyDatabaseMigrationBase
    {
        private const string DocumentTable = "Document";
        private const string VatCalculationMethodColumn = "VatCalculationMethod";

        /// <inheritdoc />
        public override void Up()
        {
            Connection.Execute($"ALTER TABLE {DocumentTable} ADD COLUMN {VatCalculationMethodColumn} integer NOT NULL DEFAULT 0;");

            //Fill VatCalculationMethod column by value base on the Date column value when the column is updated 
            var vatCalculationMethodChangeDate = new DateTimeOffset(new DateTime(2019, 10, 1, 0, 0, 0, DateTimeKind.Local));
            var updateStatement =
                $"UPDATE {DocumentTable} SET {VatCalculationMethodColumn} = CASE WHEN Date >= {vatCalculationMethodChangeDate.UtcTicks} THEN 2 ELSE 1 END;";

            Connection.Execute(updateStatement);
        }
    }
}
