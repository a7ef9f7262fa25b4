/*
 * Adds a nullable Number varchar(5) column to NumericalSeries; existing rows get NULL, and no
 * existence check is made.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2017
{
	[DatabaseMigration(2017030100)]
	public class TableNumericalSeriesAddColumnNumber : CompanyDatabaseMigrationBase
	{
    	public override void Up()
		{
			Connection.Execute("ALTER TABLE NumericalSeries ADD COLUMN Number varchar(5) NULL;");
		}
	}
}
