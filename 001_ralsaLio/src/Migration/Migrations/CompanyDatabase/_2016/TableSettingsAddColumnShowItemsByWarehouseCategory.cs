using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2016
{
	/// <summary>
	/// CompanyDatabase
	/// Table Settings
	/// </summary>
	[DatabaseMigration(2016121900)]
	public class TableSettingsAddColumnShowItemsByWarehouseCategory : CompanyDatabaseMigrationBase
	{
		#region Public methods
		/// <summary>
		/// Guarded by a schema check so the ALTER never runs twice, which SQLite would reject as a
		/// duplicate column.
		/// </summary>
		public override void Up()
		{
			// 4.1.0.17: Zjistit, zda jiz existuje sloupec Settings.ShowItemsByWarehouseCategory.
			if (Connection.GetCreateTableScript("Settings").Contains("ShowItemsByWarehouseCategory"))
			{
				return; // nic se nema delat
			}

			// NOT NULL needs the DEFAULT so existing rows get 0 when the column is added.
			Connection.Execute("ALTER TABLE Settings ADD COLUMN ShowItemsByWarehouseCategory integer NOT NULL DEFAULT 0;");
		}
		#endregion
	}
}
