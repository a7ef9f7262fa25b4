/*
 * Passes a PaymentMethodAgendaType of 10 and an MPohodaSyncType of 2 to the base's
 * DeleteLastSynchronizationDate, with the agenda type first.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations
{
    [DatabaseMigration(2020052200)]
    public class EnforceImportOfAllMphPaymentMethods : DatabaseMigrationBase
    {
        private const byte MPohodaSyncType = 2;
        private const byte PaymentMethodAgendaType = 10;

        public override void Up()
        {
            DeleteLastSynchronizationDate(PaymentMethodAgendaType, MPohodaSyncType);
        }
    }
}
