/*
 * Passes AddressBookAgendaType and MPohodaSyncType, both 2, to the base's
 * DeleteLastSynchronizationDate, with the agenda type first.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations
{
    [DatabaseMigration(2020031301)]
    public class EnforceImportOfAllMphAddressBookEntities : DatabaseMigrationBase
    {
        private const byte MPohodaSyncType = 2;
        private const byte AddressBookAgendaType = 2;

        public override void Up()
        {
            DeleteLastSynchronizationDate(AddressBookAgendaType, MPohodaSyncType);
        }
    }
}
