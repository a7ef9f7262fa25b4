/*
 * Multiplies TimeoutAfterPrint by 1000 in every Settings row, e.g. 3 becomes 3000. Null values
 * stay null.
 */
using ralsaLio.Migration.Migrations.CompanyDatabase;
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2017
{
	[DatabaseMigration(2017060200)]
	public class TableSettingsChangeColumnTimeoutAfterPrint : CompanyDatabaseMigrationBase
	{
		public override void Up()
		{
			string sql = $"UPDATE Settings SET TimeoutAfterPrint = TimeoutAfterPrint * 1000";
			Connection.Execute(sql);
		}
	}
}
