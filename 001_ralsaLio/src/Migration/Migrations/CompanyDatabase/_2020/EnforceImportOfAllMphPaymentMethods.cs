/*
 * Passes the payment method agenda type and the sync type, in that order, to
 * DeleteLastSynchronizationDate for that pair.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2020
{
    [DatabaseMigration(2020052200)]
    public class EnforceImportOfAllMphPaymentMethods : CompanyDatabaseMigrationBase
    {
        private const byte MPohodaSyncType = 2;
        private const byte PaymentMethodAgendaType = 10;

        public override void Up()
        {
            DeleteLastSynchronizationDate(PaymentMethodAgendaType, MPohodaSyncType);
        }
    }
}
