/*
 * Sets EetStatus to 7 on documents still at status 0 with PhSyncStatus -1 or 0, whose payment
 * method has Eet = 0 or whose total is zero.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2018
{
    [DatabaseMigration(2018110600)]
    public class UpdateDocumentEetStatus : CompanyDatabaseMigrationBase
    {
        public override void Up()
        {
            this.Connection.Execute("UPDATE Document SET EetStatus = 7 WHERE EetStatus = 0 AND PhSyncStatus IN (-1, 0) AND (PaymentMethodId IN (SELECT PhId FROM PaymentMethod WHERE Eet = 0) OR TotalPrice = 0);");
        }
    }
}
