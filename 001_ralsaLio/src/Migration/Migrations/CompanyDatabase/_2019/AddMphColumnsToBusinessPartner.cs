/*
 * Extends BusinessPartner with eleven columns, each added by its own ALTER TABLE in sequence. All
 * of them except MphSyncStatus are nullable and start as NULL on existing rows. PaymentMethodId,
 * CenterId and OperationId are varchar(36), the same width used for id columns elsewhere in these
 * migrations.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2019
{
    [DatabaseMigration(2019_07_17_00)]
    public class AddMphColumnsToBusinessPartner : CompanyDatabaseMigrationBase
    {
        private const string BusinessPartnerTable = "BusinessPartner";

        public override void Up()
        {
            Connection.Execute("ALTER TABLE BusinessPartner ADD COLUMN Number varchar(20) NULL;");
            Connection.Execute("ALTER TABLE BusinessPartner ADD COLUMN DueDateLimit integer NULL;");
            Connection.Execute("ALTER TABLE BusinessPartner ADD COLUMN Contract varchar(12) NULL;");
            Connection.Execute("ALTER TABLE BusinessPartner ADD COLUMN PaymentMethodId varchar(36) NULL;");
            Connection.Execute("ALTER TABLE BusinessPartner ADD COLUMN Groups varchar(255) NULL;");
            Connection.Execute("ALTER TABLE BusinessPartner ADD COLUMN Keys varchar(255) NULL;");
            Connection.Execute("ALTER TABLE BusinessPartner ADD COLUMN CenterId varchar(36) NULL;");
            Connection.Execute("ALTER TABLE BusinessPartner ADD COLUMN OperationId varchar(36) NULL;");
            Connection.Execute("ALTER TABLE BusinessPartner ADD COLUMN Message varchar(64) NULL;");
            // This is the only NOT NULL column added here, so it needs its DEFAULT, and every
            // existing partner starts with MphSyncStatus 0.
            Connection.Execute("ALTER TABLE BusinessPartner ADD COLUMN MphSyncStatus integer NOT NULL DEFAULT 0;");
            Connection.Execute("ALTER TABLE BusinessPartner ADD COLUMN ServerModifiedDate bigint NULL;");
        }
    }
}
