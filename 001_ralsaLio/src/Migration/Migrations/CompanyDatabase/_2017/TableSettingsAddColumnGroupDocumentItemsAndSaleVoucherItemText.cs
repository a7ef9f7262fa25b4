/*
 * Adds three Settings columns, each only if its name is absent from the create script.
 * SaleVoucherText is filled with the localized default text, SaleVoucherItemText defaults to the
 * localized item word, and IsDocumentItemsGrouped defaults to 0.
 */
using ralsaLio.Migration.Migrations.CompanyDatabase;
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2017
{
	[DatabaseMigration(2017053000)]
	public class TableSettingsAddColumnGroupDocumentItemsAndSaleVoucherItemText : CompanyDatabaseMigrationBase
	{
		public override void Up()
		{
			string ct = Connection.GetCreateTableScript("Settings");
			// The checks are substring matches on one script read beforehand. "SaleVoucherText"
			// does not occur inside "SaleVoucherItemText", so the two columns are tested
			// independently.
			if (!ct.Contains("SaleVoucherText"))
			{
				Connection.Execute("ALTER TABLE Settings ADD COLUMN SaleVoucherText varchar(240);");
				string sql = $"UPDATE Settings SET SaleVoucherText = '{Resources.Strings.SaleVoucherDefaultText?.Replace("'", "''")}'";
				Connection.Execute(sql);
			}

			if (!ct.Contains("SaleVoucherItemText"))
			{
				Connection.Execute("ALTER TABLE Settings ADD COLUMN SaleVoucherItemText varchar(90) NOT NULL DEFAULT '" + Resources.Strings.Item?.Replace("'", "''") + "';");
			}

			if (!ct.Contains("IsDocumentItemsGrouped"))
			{
				Connection.Execute("ALTER TABLE Settings ADD COLUMN IsDocumentItemsGrouped integer NOT NULL DEFAULT 0;");
			}
		}
	}
}
