/*
 * Adds eleven columns to BusinessPartner, each in its own ALTER statement.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations
{
    [DatabaseMigration(2019071700)]
    public class AddMphColumnsToBusinessPartner : DatabaseMigrationBase
    {
        private const string BusinessPartnerTable = "BusinessPartner";
        
        public override void Up()
        {
            // These nine columns, through Message, are nullable with no default, so existing
            // partners get NULL.
            Connection.Execute("ALTER TABLE BusinessPartner ADD COLUMN Number varchar(20) NULL;");
            Connection.Execute("ALTER TABLE BusinessPartner ADD COLUMN DueDateLimit integer NULL;");
            Connection.Execute("ALTER TABLE BusinessPartner ADD COLUMN Contract varchar(12) NULL;");
            Connection.Execute("ALTER TABLE BusinessPartner ADD COLUMN PaymentMethodId varchar(36) NULL;");
            Connection.Execute("ALTER TABLE BusinessPartner ADD COLUMN Groups varchar(255) NULL;");
            Connection.Execute("ALTER TABLE BusinessPartner ADD COLUMN Keys varchar(255) NULL;");
            Connection.Execute("ALTER TABLE BusinessPartner ADD COLUMN CenterId varchar(36) NULL;");
            Connection.Execute("ALTER TABLE BusinessPartner ADD COLUMN OperationId varchar(36) NULL;");
            Connection.Execute("ALTER TABLE BusinessPartner ADD COLUMN Message varchar(64) NULL;");
            // This is the only NOT NULL column of the eleven, so existing partners get an
            // MphSyncStatus of 0.
            Connection.Execute("ALTER TABLE BusinessPartner ADD COLUMN MphSyncStatus integer NOT NULL DEFAULT 0;");
            // A nullable bigint, so existing partners have no server modified date until one is
            // written.
            Connection.Execute($"ALTER TABLE BusinessPartner ADD COLUMN ServerModifiedDate bigint NULL;");
        }
    }
}
