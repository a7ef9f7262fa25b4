/*
 * Adds a nullable PluString varchar(6) column to StockItem only when the table info has no column
 * named exactly PluString, that is, when FindIndex returns -1.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2017
{
	[DatabaseMigration(2017021600)]
	public class TableStockItemAddColumnPluString : CompanyDatabaseMigrationBase
	{
		private const string TableName = "StockItem";
		private const string ColumnName = "PluString";

		public override void Up()
		{
			if (Connection.GetTableInfo(TableName).FindIndex(i => i.Name == ColumnName) != -1)
				return;

			Connection.Execute("ALTER TABLE StockItem ADD COLUMN PluString varchar(6) NULL;");
		}
	}
}
