/*
 * Adds an IsDeleted integer column to ten company tables, one ALTER per table. Each column is NOT
 * NULL DEFAULT 0, so existing rows read as 0 at once; SQLite accepts an added NOT NULL column only
 * when it has a non-null default. No existence check is made, so a rerun fails at the first table
 * that already has the column.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2017
{
	[DatabaseMigration(2017021300)]
	internal class AddColumnIsDeleted : CompanyDatabaseMigrationBase
	{
		public override void Up()
		{
			Connection.Execute("ALTER TABLE BusinessPartner ADD COLUMN IsDeleted integer NOT NULL DEFAULT 0;");
			Connection.Execute("ALTER TABLE Company ADD COLUMN IsDeleted integer NOT NULL DEFAULT 0;");
			Connection.Execute("ALTER TABLE CostCenter ADD COLUMN IsDeleted integer NOT NULL DEFAULT 0;");
			Connection.Execute("ALTER TABLE NumericalSeries ADD COLUMN IsDeleted integer NOT NULL DEFAULT 0;");
			Connection.Execute("ALTER TABLE Operation ADD COLUMN IsDeleted integer NOT NULL DEFAULT 0;");
			Connection.Execute("ALTER TABLE PaymentMethod ADD COLUMN IsDeleted integer NOT NULL DEFAULT 0;");
			Connection.Execute("ALTER TABLE SellingPrice ADD COLUMN IsDeleted integer NOT NULL DEFAULT 0;");
			Connection.Execute("ALTER TABLE StockItem ADD COLUMN IsDeleted integer NOT NULL DEFAULT 0;");
			Connection.Execute("ALTER TABLE WarehouseCategory ADD COLUMN IsDeleted integer NOT NULL DEFAULT 0;");
			Connection.Execute("ALTER TABLE WarehouseDivision ADD COLUMN IsDeleted integer NOT NULL DEFAULT 0;");
		}
	}
}
