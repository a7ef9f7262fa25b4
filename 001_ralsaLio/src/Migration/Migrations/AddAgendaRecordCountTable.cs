/*
 * Migration that creates the AgendaRecordCount table, which holds integer AgendaType, CurrentCount
 * and MaxCount per row under a text Id key; creation is skipped when the table already exists.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations
{
    [DatabaseMigration(2020_09_03_00)]
    public class AddAgendaRecordCountTable : DatabaseMigrationBase
    {
        public override void Up()
        {
            var query = @"CREATE TABLE ""AgendaRecordCount"" (
                    ""AgendaType"" integer NOT NULL ,
                    ""CurrentCount"" integer NOT NULL ,
                    ""MaxCount"" integer NOT NULL ,
                    ""Id"" varchar(36) PRIMARY KEY NOT NULL);";

            CreateTableIfNotExists("AgendaRecordCount", query);
        }
    }
}
