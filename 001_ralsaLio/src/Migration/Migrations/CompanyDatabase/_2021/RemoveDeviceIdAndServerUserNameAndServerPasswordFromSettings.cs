/*
 * Drops the DeviceId, ServerUserName and ServerPassword columns from Settings in one DropColumns
 * call, along with the values they held.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2021
{
    [DatabaseMigration(2021022400)]
    public class RemoveDeviceIdAndServerUserNameAndServerPasswordFromSettings : CompanyDatabaseMigrationBase
    {
        public override void Up()
        {
            DropColumns("Settings", new []
            {
                "DeviceId",
                "ServerUserName",
                "ServerPassword"
            });
        }
    }
}
