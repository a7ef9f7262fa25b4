/*
 * Creates the TiedStockItem table, which links a stock item to a tied stock item and stores a
 * Quantity and an IsNotExpedite integer. Ids are 36-character text, and Id is the primary key.
 */
using ralsaLio.Migration.Migrations.CompanyDatabase;
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2017
{
	[DatabaseMigration(2017052500)]
	public class AddTableTiedStockItem : CompanyDatabaseMigrationBase
	{
		public override void Up()
		{
			Connection.Execute(
				@"CREATE TABLE TiedStockItem (
                        Id varchar(36) primary key not null,
                        StockItemId varchar(36),
                        TiedStockItemId varchar(36),
                        IsNotExpedite integer,
                        Quantity float
                        );");
		}
	}
}
