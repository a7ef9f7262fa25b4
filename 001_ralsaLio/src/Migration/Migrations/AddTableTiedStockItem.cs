/*
 * Creates the TiedStockItem table, pairing a StockItemId with a TiedStockItemId plus an integer
 * IsNotExpedite and a float Quantity; ids are varchar(36), the length of a Guid's text form.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations
{
    [DatabaseMigration(2017052500)]
    public class AddTableTiedStockItem : DatabaseMigrationBase
    {
        public override void Up()
        {
            Connection.Execute(@"CREATE TABLE TiedStockItem (
                        Id varchar(36) primary key not null,
                        StockItemId varchar(36),
                        TiedStockItemId varchar(36),
                        IsNotExpedite integer,
                        Quantity float
                        );");
        }
    }
}
