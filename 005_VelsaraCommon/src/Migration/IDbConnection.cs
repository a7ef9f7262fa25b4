using System;
using System.Linq.Expressions;

namespace Velsara.Common.Migration
{
    /// <summary>
    /// The database operations the migration service needs; the application adapts its own
    /// connection to it.
    /// </summary>
    public interface IDbConnection
    {
        void RunInTransaction(Action action);

        T ExecuteScalar<T>(string query, params object[] args);

        int GetRecordCount<TEntity>()
            where TEntity : class, new();

        void CreateTable<T>();

        int Insert(object entity);

        TEntity GetLastOrDefault<TEntity>(Expression<Func<TEntity, bool>> filterExpr, Expression<Func<TEntity, object>> orderExpr)
            where TEntity : class, new();
    }
}
