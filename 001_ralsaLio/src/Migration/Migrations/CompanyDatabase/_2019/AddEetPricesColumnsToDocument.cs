/*
 * Adds seven nullable Eet price columns to Document and copies the matching ordinary price and VAT
 * values into them, but only for documents that have an EetSendingDate.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2019
{
    [DatabaseMigration(2019_09_13_00)]
    internal class AddEetPricesColumnsToDocument : CompanyDatabaseMigrationBase
    {
        private const string DocumentTable = "Document";

        public override void Up()
        {
            Connection.Execute("ALTER TABLE Document ADD COLUMN EetPriceHigh float NULL;");
            Connection.Execute("ALTER TABLE Document ADD COLUMN EetPriceHighVat float NULL;");
            Connection.Execute("ALTER TABLE Document ADD COLUMN EetPriceLow float NULL;");
            Connection.Execute("ALTER TABLE Document ADD COLUMN EetPriceLowVat float NULL;");
            Connection.Execute("ALTER TABLE Document ADD COLUMN EetPriceThird float NULL;");
            Connection.Execute("ALTER TABLE Document ADD COLUMN EetPriceThirdVat float NULL;");
            Connection.Execute("ALTER TABLE Document ADD COLUMN EetTotalPrice float NULL;");
            // The UPDATE writes to the columns added just above, so it must come after the seven
            // ALTERs. Documents with a NULL EetSendingDate keep NULL in all seven new columns.
            Connection.Execute("UPDATE Document SET EetPriceHigh = PriceHigh, EetPriceHighVat = PriceHighVat, EetPriceLow = PriceLow, EetPriceLowVat = PriceLowVat, EetPriceThird = PriceThird, EetPriceThirdVat = PriceThirdVat, EetTotalPrice = TotalPrice WHERE EetSendingDate IS NOT NULL;");
        }
    }
}
