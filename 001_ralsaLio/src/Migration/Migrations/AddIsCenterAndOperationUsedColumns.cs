/*
 * Adds the IsCenterUsed and IsOperationUsed flags to Settings; both default to 1, so every
 * existing settings row starts with both switched on.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations
{
    [DatabaseMigration(2019070800)]
    public class AddIsCenterAndOperationUsedColumns : DatabaseMigrationBase
    {
        private const string TableSettings = "Settings";
        
        public override void Up()
        {
            Connection.Execute("ALTER TABLE Settings ADD COLUMN IsCenterUsed integer NOT NULL DEFAULT 1;");
            Connection.Execute("ALTER TABLE Settings ADD COLUMN IsOperationUsed integer NOT NULL DEFAULT 1;");
        }
    }
}
