using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2017
{
	[DatabaseMigration(2017042000)]
	public class TableSettingsAddColumnTimeoutAfterPrint : CompanyDatabaseMigrationBase
	{
		public override void Up()
        {   
            if (Connection.GetCreateTableScript("Settings").Contains("TimeoutAfterPrint"))
            {
                return;
            }
            // ralsaLio 1.0.3.5 will still be used by some clients alongside new version, which can be long. 
            // That's why in Up we don't set the datatype to not null, and we update the values to 1. 
            // If we set the datatype in this migration to be not null, then the old version will fail when saving settings in old version.
			Connection.Execute("ALTER TABLE Settings ADD COLUMN TimeoutAfterPrint integer;");
            // Sets every existing row to 1 because the column is nullable and would otherwise be
            // NULL.
            var settingsToUpdate = "UPDATE Settings SET TimeoutAfterPrint = 1";
            Connection.Execute(settingsToUpdate);
		}
	}
}
