/*
 * Creates the global MphUser table with UserName, FullName and a 36-character Id primary key,
 * passing the script to CreateTableIfNotExists.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.GlobalDatabase._2021
{
    [DatabaseMigration(2021030500)]
    public class AddMphUserTable : GlobalDatabaseMigrationBase
    {
        public override void Up()
        {
            var createTableIfNotExists = @"CREATE TABLE ""MphUser"" (
                    ""UserName"" varchar ,
                    ""FullName"" varchar ,
                    ""Id"" varchar(36) primary key not null );";

            CreateTableIfNotExists("MphUser", createTableIfNotExists);
        }
    }
}
