/*
 * Works with the warehouse division tree, which is linked through ParentId. It finds the divisions
 * a user cannot reach, pushes the allow-negative-stock flag down to all descendants of flagged
 * divisions, and builds a slash-separated code path for a stock item's divisions. It also feeds
 * the division grid from a lazily resolved repository.
 */
using ralsaLio.Api.Models;
using ralsaLio.Database;
using ralsaLio.Models;
using ralsaLio.Models.QueryParams;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase;
using Velsara.Common.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ralsaLio.Services
{
    public class WarehouseDivisionService : GridServiceBase<WarehouseDivisionSimple, ICompanyDatabase, WarehouseDivisionQueryParams>
    {
        private WarehouseDivisionRepository warehouseDivisionRepository;

        /// <summary>
        /// The repository is resolved on first use and then reused.
        /// </summary>
        public WarehouseDivisionRepository WarehouseDivisionRepository => warehouseDivisionRepository ?? (warehouseDivisionRepository = ContainerProvider.Resolve<WarehouseDivisionRepository>());

        /// <summary>
        /// Only top-level divisions are checked against the rights. A root without a right is
        /// returned together with all of its descendants, even those listed in the rights. For
        /// example, roots R1 (right) and R2 (no right, child C) give [R2, C].
        /// </summary>
        public List<Guid> GetIdsOfInaccessibleWarehouseDivisions(List<WarehouseRightDto> warehouseRights)
        {
            var idsWithRight = warehouseRights.Select(i => i.WarehouseDivisionGuid).ToList();
            var allDivisions = Connection.Query<WarehouseDivision>("SELECT Id, ParentId FROM WarehouseDivision;").ToList();

            var parents = allDivisions.Where(i => !i.ParentId.HasValue && i.Id.NotIn(idsWithRight)).ToList();
            var idsWithoutRight = parents.Select(i => i.Id).ToList();

            foreach (var parent in parents)
            {
                idsWithoutRight.AddRange(GetChildrenOfWarehouse(parent.Id, allDivisions).Select(i => i.Id));
            }

            return idsWithoutRight;
        }

        /// <summary>
        /// Walks the tree with a stack seeded by every flagged division. Each child taken out of
        /// the unvisited pool gets the flag, is pushed and is recorded. For example, if A is
        /// flagged, B is A's child and C is B's child, then B and C get written.
        /// </summary>
        public void SetAllowNegativeStockQuantityToChildWarehouseDivisions()
        {
            var allWarehouses = Connection.Table<WarehouseDivision>().ToList();

            var trueAllowNegativeStockQuantityWarehouseDivisions = allWarehouses.Where(w => w.AllowNegativeStockQuantity).ToList();
            var stack = new Stack<WarehouseDivision>(trueAllowNegativeStockQuantityWarehouseDivisions);

            // Removing already flagged divisions from the pool stops them from being recorded
            // again, so only divisions that changed are updated.
            allWarehouses = allWarehouses.Except(trueAllowNegativeStockQuantityWarehouseDivisions).ToList();

            var ids = new HashSet<Guid>();

            while (stack.Count > 0)
            {
                var parentWarehouseDivision = stack.Pop();

                trueAllowNegativeStockQuantityWarehouseDivisions = allWarehouses.Where(w => w.ParentId == parentWarehouseDivision.Id).ToList();

                foreach (var child in trueAllowNegativeStockQuantityWarehouseDivisions)
                {
                    child.AllowNegativeStockQuantity = true;
                    stack.Push(child);
                    ids.Add(child.Id);
                    // Taking each child out of the pool ensures it is visited only once.
                    allWarehouses.Remove(child);
                }
            }

            foreach (var id in ids)
            {
                // One UPDATE is issued per changed division, matched by its id string.
                Connection.Execute($"UPDATE {nameof(WarehouseDivision)} SET {nameof(WarehouseDivision.AllowNegativeStockQuantity)} = 1 WHERE {nameof(WarehouseDivision.Id)} LIKE ?;", id.ToString());
            }
        }

        public Task<string> GetWarehouseDivisionsOfStockItemAsTextAsync(Guid stockItemId, CancellationToken token = default)
        {
            return ExecuteAsync(() =>
            {
                var warehouseDivisionRelations = WarehouseDivisionRepository.GetWarehouseDivisionRelationsOfStockItem(stockItemId);

                // The relation list is reversed before the codes are joined, so the path comes out
                // in the opposite order from the one the repository returns.
                warehouseDivisionRelations.Reverse();

                var warehouseDivisionRelationsAsString = warehouseDivisionRelations.Select(r => r.Code);

                return warehouseDivisionRelationsAsString.JoinStringsWith("/");
            }, token);
        }

        /// <summary>
        /// Recursive depth-first collection that lists the direct children first and then the
        /// descendants of each child in turn; a division with no children gives an empty list.
        /// </summary>
        private List<WarehouseDivision> GetChildrenOfWarehouse(Guid divisionId, List<WarehouseDivision> warehouses)
        {
            var children = warehouses.Where(i => i.ParentId == divisionId).ToList();
            var results = new List<WarehouseDivision>();

            results.AddRange(children);

            foreach (var child in children)
            {
                results.AddRange(GetChildrenOfWarehouse(child.Id, warehouses));
            }

            return results;
        }

        protected override IEnumerable<WarehouseDivisionSimple> LoadGridData(WarehouseDivisionQueryParams queryParams)
        {
            return WarehouseDivisionRepository.GetWarehouseDivisionSimples(queryParams);
        }

        protected override IEnumerable<WarehouseDivisionSimple> SearchItems(SearchQueryParamsBase queryParams)
        {
            throw new NotImplementedException();
        }
    }
}
