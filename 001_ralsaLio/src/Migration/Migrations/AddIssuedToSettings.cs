/*
 * Migration that adds a nullable varchar(100) Settings.Issued column, skipped when that column is
 * already present.
 */
using ralsaLio.Model;
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations
{
    [DatabaseMigration(2020_10_26_00)]
    public class AddIssuedToSettings : DatabaseMigrationBase
    {
        public override void Up()
        {
            AddColumnIfNotExists(nameof(Settings), nameof(Settings.Issued), "varchar(100)");
        }
    }
}
