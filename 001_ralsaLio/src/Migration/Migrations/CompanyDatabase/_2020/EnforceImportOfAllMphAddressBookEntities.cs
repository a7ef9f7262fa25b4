/*
 * Passes the agenda type and sync type byte constants, unchanged, to
 * DeleteLastSynchronizationDate, which takes the agenda type first.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2020
{
    [DatabaseMigration(2020031301)]
    public class EnforceImportOfAllMphAddressBookEntities : CompanyDatabaseMigrationBase
    {
        private const byte MPohodaSyncType = 2;
        private const byte AddressBookAgendaType = 2;

        public override void Up()
        {
            DeleteLastSynchronizationDate(AddressBookAgendaType, MPohodaSyncType);
        }
    }
}
