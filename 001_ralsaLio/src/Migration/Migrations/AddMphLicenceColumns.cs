/*
 * Adds the integer columns MphVariant and LicenceOrigin to Company, each defaulting to 0, through
 * the base's AddColumnIfNotExists helper.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations
{
    [DatabaseMigration(2020090200)]
    public class AddMphLicenceColumns : DatabaseMigrationBase
    {
        public override void Up()
        {
            AddColumnIfNotExists("Company","MphVariant", "integer NOT NULL DEFAULT 0");
            AddColumnIfNotExists("Company","LicenceOrigin", "integer NOT NULL DEFAULT 0");
        }
    }
}
