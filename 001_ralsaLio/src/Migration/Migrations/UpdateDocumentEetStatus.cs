/*
 * Sets EetStatus to NotRequired on documents still WaitingSend with PhSyncStatus -1 or 0 whose
 * payment method has Eet = 0 or whose TotalPrice is zero.
 */
using ralsaLio.Eet;
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations
{
    [DatabaseMigration(2018110600)]
    public class UpdateDocumentEetStatus : DatabaseMigrationBase
    {
        public override void Up()
        {
            Connection.Execute($"UPDATE Document SET EetStatus = {(int)DocumentEetStatusEnum.NotRequired} WHERE EetStatus = {(int)DocumentEetStatusEnum.WaitingSend} AND PhSyncStatus IN (-1, 0) AND (PaymentMethodId IN (SELECT PhId FROM PaymentMethod WHERE Eet = 0) OR TotalPrice = 0);");
        }
    }
}
