/*
 * Gives entity services with a query-parameter type two async entry points, one for grid loading
 * and one for search. Subclasses write only the synchronous LoadGridData and SearchItems. The
 * public async methods wrap them in the base service's ExecuteAsync together with the caller's
 * cancellation token.
 */
using ralsaLio.Database;
using ralsaLio.Models;
using ralsaLio.Models.QueryParams;
using System.Collections.Generic;

namespace ralsaLio.Services
{
    public abstract class GridServiceBase<TEntity, TDatabase, TQueryParams> : ServiceBase<TEntity, TDatabase>
        where TEntity : EntityBase
        where TDatabase : IDatabase
        where TQueryParams : QueryParamsBase
    {
        protected abstract IEnumerable<TEntity> LoadGridData(TQueryParams queryParams);
        protected abstract IEnumerable<TEntity> SearchItems(SearchQueryParamsBase queryParams);

        /// <summary>
        /// The lambda defers the call to LoadGridData, so ExecuteAsync decides when it runs and how
        /// the token applies.
        /// </summary>
        public System.Threading.Tasks.Task<IEnumerable<TEntity>> LoadGridDataAsync(TQueryParams queryParams, System.Threading.CancellationToken token = default)
        {
            return this.ExecuteAsync(() => { return LoadGridData(queryParams); }, token);
        }

        public System.Threading.Tasks.Task<IEnumerable<TEntity>> SearchItemsAsync(SearchQueryParamsBase queryParams, System.Threading.CancellationToken token = default)
        {
            return this.ExecuteAsync(() => { return SearchItems(queryParams); }, token);
        }
    }
}
