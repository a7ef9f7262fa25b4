/*
 * Differential synchronization covers just two agendas, stock items and then registration numbers.
 * Each runs through its differential import manager and is paired with its own
 * SynchronizationExceptionType.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ralsaLio.Constants;
using ralsaLio.Models;

namespace ralsaLio.Xml
{
    public class DifferentialPhSyncManager : PhSyncManagerBase
    {
        /// <summary>
        /// In this mode unit identification is performed, not skipped.
        /// </summary>
        protected override bool IsUnitIdentificationSkipped => false;

        protected override List<SynchronizeAgendaContainer> GetAgendasToSynchronization()
        {
            return new List<SynchronizeAgendaContainer>
            {
                new SynchronizeAgendaContainer(SynchronizeStockItems, SynchronizationExceptionType.StockItem),
                new SynchronizeAgendaContainer(SynchronizeRegistrationNumbers, SynchronizationExceptionType.RegistrationNumber)
            };
        }

        protected override Task<SynchronizationResultDetail> SynchronizeStockItems()
        {
            return SynchronizeAgenda<StockItem>(new DifferentialStockItemImportManager());
        }

        protected override Task<SynchronizationResultDetail> SynchronizeRegistrationNumbers()
        {
            return SynchronizeAgenda<RegistrationNumber>(new DifferentialRegistrationNumberImportManager());
        }
    }
}
