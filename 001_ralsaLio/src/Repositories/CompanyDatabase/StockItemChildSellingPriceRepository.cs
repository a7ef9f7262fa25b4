using System;
using ralsaLio.Models;

namespace ralsaLio.Repositories.CompanyDatabase
{
    /// <summary>Repozitář prodejních cen označených na podskladové skladové položce(jen v CZK).</summary>
    /// <seealso cref="CompanyDatabaseRepositoryBase{StockItemChildSellingPrice}"/>
    public class StockItemChildSellingPriceRepository : CompanyDatabaseRepositoryBase<StockItemChildSellingPrice>
    {
        /// <summary>Smaže všechny prodejní ceny označené na podskladové skladové položce.</summary>
        /// <param name="stockItemChildGuid">Id podskladové skladové položky.</param>
        public void DeleteAll(Guid stockItemChildGuid)
        {
            // The column name is resolved from the SQLite-net mapping of StockItemRelationId, so a
            // renamed column attribute is still honoured.
            string stockItemIdColumnName = Connection.Table<StockItemChildSellingPrice>().Table.FindColumnWithPropertyName(nameof(StockItemChildSellingPrice.StockItemRelationId)).Name;
            // Removes every selling price of the given sub-stock item. With no matching rows,
            // nothing is deleted.
            string deleteQuery = $"DELETE FROM {nameof(StockItemChildSellingPrice)} WHERE {stockItemIdColumnName} = '{stockItemChildGuid}'";
            Connection.Execute(deleteQuery);
        }
    }
}
