/*
 * Sort order for entities: a display name, a grouping flag, an SQL order-by string built from
 * query parameters, a group title per entity, and in-memory sorting.
 */
using ralsaLio.Models.QueryParams;
using System.Collections.Generic;
using System.Linq;

namespace ralsaLio.Models.Orders
{
    public interface IOrder<TEntity, in TQueryParams>
        where TEntity : EntityBase
        where TQueryParams : QueryParamsBase
    {
        string FullName { get; }

        bool IsGrouped { get; }

        string GetSqlOrderBy(TQueryParams queryParams);

        string GetGroupTitle(TEntity entity);

        IOrderedEnumerable<TEntity> SortItems(IEnumerable<TEntity> entities);
    }
}
