/*
 * Adds a CompanyAffix varchar(7) column to Company unless the CREATE script text already contains
 * CompanyAffix, so a rerun does nothing.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2017
{
	[DatabaseMigration(2017041901)]
	public class TableCompanyAddColumnTitle : CompanyDatabaseMigrationBase
	{
		public override void Up() {
			if(Connection.GetCreateTableScript("Company").Contains("CompanyAffix")){
				return;
			}
			Connection.Execute("ALTER TABLE Company ADD COLUMN CompanyAffix varchar(7);");
		}
	}
}
