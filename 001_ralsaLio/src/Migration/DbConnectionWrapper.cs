/*
 * Adapts a DatabaseConnection to the Velsara IDbConnection interface by forwarding each call. It
 * also exposes the inner connection, which DatabaseMigrationBase.Init takes back out; Init accepts
 * only this type.
 */
using System;
using System.Linq.Expressions;
using Velsara.Common.Migration;
using ralsaLio.Database.Connections;

namespace ralsaLio.Migration
{
  public class DbConnectionWrapper : IDbConnection
  {
    public DatabaseConnection Connection { get; }

    public DbConnectionWrapper(DatabaseConnection connection)
    {
      Connection = connection;
    }

    public void RunInTransaction(Action action)
    {
      Connection.RunInTransaction(action);
    }

    public T ExecuteScalar<T>(string query, params object[] args)
    {
      return Connection.ExecuteScalar<T>(query, args);
    }

    public int GetRecordCount<TEntity>()
      where TEntity : class, new()
    {
      return Connection.Table<TEntity>().Count();
    }

    public void CreateTable<T>()
    {
      Connection.CreateTable<T>();
    }

    public int Insert(object entity)
    {
      return Connection.Insert(entity);
    }

    /// <summary>
    /// A null filter reads the whole table; rows are sorted descending by orderExpr and the first
    /// is taken, giving the row with the largest key, or null when nothing matches.
    /// </summary>
    public TEntity GetLastOrDefault<TEntity>(Expression<Func<TEntity, bool>> filterExpr, Expression<Func<TEntity, object>> orderExpr)
      where TEntity : class, new()
    {
      var query = Connection.Table<TEntity>();

      if (filterExpr != null)
      {
        query = query.Where(filterExpr);
      }

      return query.OrderByDescending(orderExpr).FirstOrDefault();
    }
  }
}
