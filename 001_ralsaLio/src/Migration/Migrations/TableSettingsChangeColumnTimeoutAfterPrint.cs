/*
 * Multiplies every stored Settings.TimeoutAfterPrint by 1000, so a value of 1 becomes 1000; rows
 * holding NULL stay NULL.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations
{
    [DatabaseMigration(2017060200)]
    public class TableSettingsChangeColumnTimeoutAfterPrint : DatabaseMigrationBase
    {
        public override void Up()
        {
            var updateSql = "UPDATE Settings SET TimeoutAfterPrint = TimeoutAfterPrint * 1000";
            Connection.Execute(updateSql);
        }
    }
}
