/*
 * Deletes all child selling prices tied to one stock-item relation with a single statement.
 */
using ralsaLio.Models;

namespace ralsaLio.Repositories
{
    public class StockItemChildSellingPriceRepository : RepositoryBase<StockItemChildSellingPrice>
    {
        public void DeleteAll(System.Guid stockItemChildGuid)
        {
            // The column name is read from sqlite-net's table mapping, so it matches the stored
            // column even if that differs from the property name.
            string columnNameToWhereCondition = Connection.Table<StockItemChildSellingPrice>().Table.FindColumnWithPropertyName(nameof(StockItemChildSellingPrice.StockItemRelationId)).Name;

            string command = $"DELETE FROM {nameof(StockItemChildSellingPrice)} WHERE {columnNameToWhereCondition} = '{stockItemChildGuid}'";
            Connection.Execute(command);
        }
    }
}
