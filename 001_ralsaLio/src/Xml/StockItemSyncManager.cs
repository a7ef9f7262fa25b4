/*
 * Synchronizes stock items through a single agenda. Its step builds a
 * DifferentialStockItemImportManager and passes it to the generic SynchronizeAgenda for StockItem.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ralsaLio.Constants.Xml;
using ralsaLio.Models;

namespace ralsaLio.Xml
{
    public class StockItemSyncManager : PhSyncManagerBase
    {
        /// <summary>
        /// Unit identification is kept on for this sync.
        /// </summary>
        protected override bool IsUnitIdentificationSkipped => false;

        protected override List<SynchronizeAgendaContainer> GetAgendasToSynchronization()
        {
            return new List<SynchronizeAgendaContainer>()
            {
                new SynchronizeAgendaContainer(SynchronizeStockItems, SynchronizationExceptionType.StockItem)
            };
        }

        protected override async Task<SynchronizationResultDetail> SynchronizeStockItems()
        {
            // A new manager is created on each call.
            DifferentialStockItemImportManager differentialStockItemImportManager = new DifferentialStockItemImportManager();
            return await SynchronizeAgenda<StockItem>(differentialStockItemImportManager);
        }
    }
}
