/*
 * Reads and writes warehouse divisions, which form a tree through ParentId, and finds for each
 * division the code of its topmost ancestor. Insert and Update fill CodeNormalized from Code
 * before saving. For a single stock item, the chain from its division up to the root is walked
 * with one query per level. For all divisions, the relations are loaded in one query and passed to
 * the parent child relation service taken from the container. The resulting map from id to top
 * code can be copied into a temporary table, which stays until
 * DropWarehouseDivisionTopCodeTempTable removes it.
 */
using ralsaLio.Constants;
using ralsaLio.Database.Connections;
using ralsaLio.Models;
using ralsaLio.Models.Helpers;
using ralsaLio.Models.TempTables;
using ralsaLio.Models.QueryParams;
using ralsaLio.Providers;
using ralsaLio.Services;
using Velsara.Common.Extensions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Unity;

namespace ralsaLio.Repositories.CompanyDatabase
{
    public class WarehouseDivisionRepository : PhSyncRepositoryBase<WarehouseDivision>
    {
        /// <summary>
        /// The SELECT and FROM fragments are shared and list the columns WarehouseDivisionRelation
        /// is read from. Callers place extra columns or a WHERE clause between or after them.
        /// </summary>
        private static string WarehouseDivisionRelationSelectQuery
        {
            get
            {
                return $"SELECT {Constants.Entity.Columns.WarehouseDivision.Id}, {Constants.Entity.Columns.WarehouseDivision.ParentId}, {Constants.Entity.Columns.WarehouseDivision.Code}";
            }
        }

        private static string WarehouseDivisionRelationFromQuery
        {
            get
            {
                return $"FROM {Constants.Entity.Tables.WarehouseDivision}";
            }
        }

        [InjectionConstructor]
        public WarehouseDivisionRepository()
        { }

        public WarehouseDivisionRepository(DatabaseConnection connection)
            : base(connection)
        { }

        public List<WarehouseDivision> GetAllOrdered()
        {
            // Sorting happens in memory, using the current culture and ignoring case, not in SQL.
            return GetAll().OrderBy(i => i.Code, StringComparer.CurrentCultureIgnoreCase).ToList();
        }

        public IEnumerable<WarehouseDivision> GetAll()
        {
            return GetQuery(DeletedRecord.Without);
        }

        public override WarehouseDivision Insert(WarehouseDivision entity)
        {
            // CodeNormalized is recomputed on every save, so any value a caller set is
            // overwritten.
            entity.CodeNormalized = entity.Code.NormalizeForSearch();
            return base.Insert(entity);
        }

        public override WarehouseDivision Update(WarehouseDivision entity)
        {
            entity.CodeNormalized = entity.Code.NormalizeForSearch();
            return base.Update(entity);
        }

        public bool IsNegativeQuantityAllowedInWarehouseDivision(Guid warehouseDivisionGuid)
        {
            return Connection.ExecuteScalar<bool>($"SELECT {Constants.Entity.Columns.WarehouseDivision.AllowNegativeStockQuantity} FROM {Constants.Entity.Tables.WarehouseDivision} WHERE {Constants.Entity.Columns.IdColumnName} LIKE '{warehouseDivisionGuid}';");
        }

        public List<WarehouseDivisionSimple> GetWarehouseDivisionSimples(WarehouseDivisionQueryParams queryParams)
        {
            // Only root divisions, those with ParentId IS NULL, are listed. The ORDER BY clause
            // comes first and the paging text from queryParams is appended after it.
            var query =
                $"SELECT {Constants.Entity.Columns.IdColumnName}, {Constants.Entity.Columns.WarehouseDivision.Code}, {Constants.Entity.Columns.WarehouseDivision.CodeNormalized}, {Constants.Entity.Columns.WarehouseDivision.AllowNegativeStockQuantity} FROM {Constants.Entity.Tables.WarehouseDivision} WHERE {Constants.Entity.Columns.WarehouseDivision.ParentId} IS NULL" +
                    $"{this.GetWarehouseDivisionOrderByExpression(queryParams)}" +
                    $"{queryParams.TakeSkipToSqlite()}" + ";";

            return Connection.Query<WarehouseDivisionSimple>(query);
        }

        private List<WarehouseDivisionRelation> GetWarehouseDivisionRelations()
        {
            // Adds CodeNormalized between the shared fragments. With no WHERE clause, this reads
            // every row of the division table.
            var all = $"{WarehouseDivisionRelationSelectQuery}, {Constants.Entity.Columns.WarehouseDivision.CodeNormalized} {WarehouseDivisionRelationFromQuery};";
            return Connection.Query<WarehouseDivisionRelation>(all);
        }

        public List<WarehouseDivisionRelation> GetWarehouseDivisionRelationsOfStockItem(Guid stockItemGuid)
        {
            var warehouseDivisionRelations = new List<WarehouseDivisionRelation>();
            // The result is null when no stock item has this id, and then an empty list is
            // returned.
            var warehouseDivisionGuidToSearch = Connection
                .Query<GuidHolder>($"SELECT {Constants.Entity.Columns.StockItem.WarehouseDivisionId} AS {GuidHolder.GuidAlias} FROM {Constants.Entity.Tables.StockItem} WHERE {Constants.Entity.Columns.IdColumnName} LIKE '{stockItemGuid}';")
                .SingleOrDefault();

            if (warehouseDivisionGuidToSearch == null)
            {
                return warehouseDivisionRelations;
            }

            // Walks from the stock item's division up through ParentId, one query per level. For
            // example, if C's parent is B, B's parent is A and A has no parent, the result is [C,
            // B, A].
            do
            {
                var query = $"{WarehouseDivisionRelationSelectQuery} {WarehouseDivisionRelationFromQuery} WHERE {Constants.Entity.Columns.IdColumnName} LIKE '{warehouseDivisionGuidToSearch.Guid}';";
                var relation = Connection.Query<WarehouseDivisionRelation>(query).SingleOrDefault();

                // Stops when an id has no row, or when the parent is already in the list. A cycle
                // therefore ends the walk, and the division that would close the cycle is not
                // added.
                if (relation is null || warehouseDivisionRelations.Any(r => r.Id.Equals(relation.ParentId)))
                {
                    break;
                }

                warehouseDivisionRelations.Add(relation);
                warehouseDivisionGuidToSearch = relation.ParentId != null ? new GuidHolder { Guid = relation.ParentId.Value } : null;
            }
            while (warehouseDivisionGuidToSearch != null);

            return warehouseDivisionRelations;
        }

        /// <summary>
        /// Maps each division id to the (Code, CodeNormalized) pair of its top parent. Root
        /// divisions map to their own codes.
        /// </summary>
        public Dictionary<Guid, ValueTuple<string, string>> GetTopWarehouseCodesOfAllWarehouses()
        {
            var topWarehouseCodeOfAllWarehouses = new Dictionary<Guid, ValueTuple<string, string>>();

            var warehouseDivisionRelations = GetWarehouseDivisionRelations();
            // The relation service is resolved from the container on each call rather than held by
            // the repository.
            var parentChildRelationService = ContainerProvider.Resolve<IParentChildRelationService>();
            var topParentWarehouseDivisionRelations = parentChildRelationService.GetTopParents(warehouseDivisionRelations, null);
            var childWarehouseDivisionRelations = parentChildRelationService.GetChilds(warehouseDivisionRelations, null);
            var parentChildDictionary = parentChildRelationService.GetEntityIdToTopParentIdDictionary(childWarehouseDivisionRelations, topParentWarehouseDivisionRelations);

            foreach (var warehouseDivisionRelation in topParentWarehouseDivisionRelations)
            {
                topWarehouseCodeOfAllWarehouses.Add(warehouseDivisionRelation.Id, (warehouseDivisionRelation.Code, warehouseDivisionRelation.CodeNormalized));
            }

            // Children whose top parent is not among the roots are skipped. Dictionary.Add throws
            // on a duplicate key, so an id that appears both as a root and as a child would fail
            // here.
            foreach (var parentChildItem in parentChildDictionary)
            {
                if (topWarehouseCodeOfAllWarehouses.TryGetValue(parentChildItem.Value, out var codes))
                {
                    topWarehouseCodeOfAllWarehouses.Add(parentChildItem.Key, codes);
                }
            }

            return topWarehouseCodeOfAllWarehouses;
        }

        public void CreateAndFillTempTableWithTopWarehouseCodes()
        {
            // An existing temp table is left as it is, even if divisions have changed since it was
            // filled. Drop it first to refresh it.
            if (Connection.ExistsTempTable(WarehouseDivisionTopCodeTempTable.TableName))
            {
                return;
            }

            Connection.CreateTempTable<WarehouseDivisionTopCodeTempTable>();

            var topWarehouseDivisionCodeDictionary = this.GetTopWarehouseCodesOfAllWarehouses();
            foreach (var dictionaryItem in topWarehouseDivisionCodeDictionary)
            {
                // One INSERT runs per division. The id is written into the SQL text, while both
                // codes are passed as parameters, so quotes inside a code do not break the
                // statement.
                Connection.Execute($"INSERT INTO {WarehouseDivisionTopCodeTempTable.TableName} ({Constants.Entity.Columns.IdColumnName}, {Constants.Entity.Columns.TopCode},{Constants.Entity.Columns.TopCodeNormalized}) VALUES (" +
                    $"'{dictionaryItem.Key}'," +
                    "?," +
                    "?);", dictionaryItem.Value.Item1, dictionaryItem.Value.Item2);
            }
        }

        public void DropWarehouseDivisionTopCodeTempTable()
        {
            this.Connection.DropTableIfExists(WarehouseDivisionTopCodeTempTable.TableName);
        }

        private string GetWarehouseDivisionOrderByExpression(WarehouseDivisionQueryParams queryParams)
        {
            // The leading space lets the clause be appended directly after the WHERE condition.
            return " ORDER BY "
                + queryParams.Order.GetSqlOrderBy(queryParams);
        }
    }
}
