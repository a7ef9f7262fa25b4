/*
 * Creates two tables. StockItemToStockItemChild links a stock item to a child stock item by their
 * 36-character ids. StockItemChildSellingPrice holds named amounts for each link through
 * StockItemToStockItemChildId. Each row has its own text Id as primary key, and no foreign keys
 * are declared.
 */
namespace ralsaLio.Migration.Migrations.CompanyDatabase._2017
{
    using Velsara.Common.Migration;

    [DatabaseMigration(2017072600)]
    public class AddTableStockItemToStockItemChildAndStockItemChildSellingPrice : CompanyDatabaseMigrationBase
    {
        public override void Up()
        {
            Connection.Execute(
                @"CREATE TABLE StockItemToStockItemChild (
                                StockItemId varchar(36),
                                StockItemChildId varchar(36),
                                Id varchar(36) primary key not null);");

            Connection.Execute(
                @"CREATE TABLE StockItemChildSellingPrice (
                                StockItemToStockItemChildId varchar(36),
                                SellingPriceId varchar(36),
                                Name varchar(10),
                                Amount float,
                                Id varchar(36) primary key not null);");
        }
    }
}
