/*
 * Creates the AgendaRecordCount table, with required AgendaType, CurrentCount and MaxCount
 * integers and a text Id key, but only when the table is missing.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2020
{
    /// <summary>
    /// Add AgendaRecordCount table into the company database
    /// </summary>
    [DatabaseMigration(2020090300)]
    public class AddAgendaRecordCountTable : CompanyDatabaseMigrationBase
    {
        /// <inheritdoc />
        public override void Up()
        {
            var commandText =
                @"CREATE TABLE ""AgendaRecordCount"" (
                    ""AgendaType"" integer NOT NULL ,
                    ""CurrentCount"" integer NOT NULL ,
                    ""MaxCount"" integer NOT NULL ,
                    ""Id"" varchar(36) PRIMARY KEY NOT NULL);";

            // The name to check is passed separately from the script, so the two must name the
            // same table.
            CreateTableIfNotExists("AgendaRecordCount", commandText);
        }
    }
}
