/*
 * Reads identifier pairs for cost centers, which are handled through PhSyncRepositoryBase.
 */
using System.Collections.Generic;
using ralsaLio.Database.Connections;
using ralsaLio.Models;
using ralsaLio.Models.Helpers;
using Unity;

namespace ralsaLio.Repositories.CompanyDatabase
{
    public class CostCenterRepository : PhSyncRepositoryBase<CostCenter>
    {
        [InjectionConstructor]
        public CostCenterRepository()
        {
        }

        public CostCenterRepository(DatabaseConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// Selects every row, with no filter on deletion, and returns each cost center's Id with
        /// its PhId.
        /// </summary>
        public IEnumerable<IdPhIdHolder> GetCostCenterIdsAndPhIds()
        {
            return Connection.Query<IdPhIdHolder>($"SELECT {nameof(EntityBase.Id)}, {nameof(IPhSync.PhId)} FROM {nameof(CostCenter)};");
        }
    }
}
