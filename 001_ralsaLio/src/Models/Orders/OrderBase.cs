/*
 * Generic sort definition in which subclasses fix the entity, its query parameters and a direction
 * type. They then supply the label, the SQL ORDER BY fragment, the in-memory sort and the group
 * heading.
 */
using ralsaLio.Models.Orders.Directions;
using ralsaLio.Models.QueryParams;
using System.Collections.Generic;
using System.Linq;

namespace ralsaLio.Models.Orders
{
    public abstract class OrderBase<TEntity, TQueryParams, TOrderDirection> : IOrder<TEntity, TQueryParams>
        where TEntity : EntityBase
        where TQueryParams : QueryParamsBase
        where TOrderDirection : OrderDirectionBase, new()
    {
        private TOrderDirection orderDirection;
        /// <summary>
        /// Created on first access through the new() constraint and reused afterwards.
        /// </summary>
        protected TOrderDirection OrderDirection =>
            orderDirection ?? (orderDirection = new TOrderDirection());

        protected abstract string Name { get; }
        /// <summary>
        /// Label and direction name joined by a single space.
        /// </summary>
        public string FullName => Name + " " + OrderDirection.DirectionName;

        public abstract bool IsGrouped { get; }

        public abstract string GetSqlOrderBy(TQueryParams queryParams);

        public abstract string GetGroupTitle(TEntity entity);

        public abstract IOrderedEnumerable<TEntity> SortItems(IEnumerable<TEntity> entities);
    }
}
