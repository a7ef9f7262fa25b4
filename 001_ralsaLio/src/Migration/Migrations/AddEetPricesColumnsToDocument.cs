/*
 * Adds seven nullable EET price columns to Document and fills them from the matching price
 * columns, but only for documents that have an EetSendingDate.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations
{
    [DatabaseMigration(2019091300)]
    internal class AddEetPricesColumnsToDocument : DatabaseMigrationBase
    {
        private const string DocumentTable = "Document";
        
        public override void Up()
        {
            // These columns are nullable with no default, so every existing row starts with NULL
            // in all seven.
            Connection.Execute("ALTER TABLE Document ADD COLUMN EetPriceHigh float NULL;");
            Connection.Execute("ALTER TABLE Document ADD COLUMN EetPriceHighVat float NULL;");
            Connection.Execute("ALTER TABLE Document ADD COLUMN EetPriceLow float NULL;");
            Connection.Execute("ALTER TABLE Document ADD COLUMN EetPriceLowVat float NULL;");
            Connection.Execute("ALTER TABLE Document ADD COLUMN EetPriceThird float NULL;");
            Connection.Execute("ALTER TABLE Document ADD COLUMN EetPriceThirdVat float NULL;");
            Connection.Execute("ALTER TABLE Document ADD COLUMN EetTotalPrice float NULL;");
            // A document with a NULL EetSendingDate keeps NULL in the new columns; a document with
            // a sending date gets, for example, an EetTotalPrice equal to its TotalPrice.
            Connection.Execute("UPDATE Document SET EetPriceHigh = PriceHigh, EetPriceHighVat = PriceHighVat, EetPriceLow = PriceLow, " +
                               "EetPriceLowVat = PriceLowVat, EetPriceThird = PriceThird, EetPriceThirdVat = PriceThirdVat, EetTotalPrice = TotalPrice WHERE EetSendingDate IS NOT NULL;");
        }
    }
}
