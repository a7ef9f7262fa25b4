/*
 * Creates the PaymentTerminalLogMessage table, which holds app and terminal timestamps as bigint,
 * three integer codes for direction, terminal type and communication type, and the message text.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2020
{
    /// <summary>
    /// Add PaymentTerminalLogMessage table into the company database
    /// </summary>
    [DatabaseMigration(2020111300)]
    public class AddPaymentTerminalLogMessageTable : CompanyDatabaseMigrationBase
    {
        /// <inheritdoc />
        public override void Up()
        {
            var commandText = @"CREATE TABLE ""PaymentTerminalLogMessage"" (
""AppTimestamp"" bigint,
""TerminalTimestamp"" bigint,
""CommunicationDirection"" integer,
""PaymentTerminalType"" integer,
""CommunicationType"" integer,
""Message"" varchar,
""Id"" varchar(36) primary key not null);";

            // This runs without an existence check, unlike the CreateTableIfNotExists calls used
            // by other migrations.
            Connection.Execute(commandText);
        }
    }
}
