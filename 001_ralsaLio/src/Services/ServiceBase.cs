/*
 * Base for entity services bound to one database kind. It lends them a shared connection resolved
 * from that database's singleton provider and fetched again whenever it is closed. It also exposes
 * transaction wrappers and a helper that runs work on the thread pool with cancellation.
 */
using ralsaLio.Database;
using ralsaLio.Database.Connections;
using ralsaLio.Database.Providers.ConnectionProviders;
using ralsaLio.Models;
using ralsaLio.Providers;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace ralsaLio.Services
{
    public abstract class ServiceBase<TEntity, TDatabase>
        where TEntity : EntityBase
        where TDatabase : IDatabase
    {
        private DatabaseConnection connection;

        /// <summary>
        /// The getter resolves the connection lazily and replaces it whenever it is no longer open,
        /// so callers always receive an opened connection.
        /// </summary>
        protected DatabaseConnection Connection
        {
            get
            {
                if (connection == null)
                {
                    connection = ContainerProvider.Resolve<ISingletonConnectionProvider<TDatabase>>().GetConnection();
                }

                if (!connection.IsOpened)
                {
                    connection = ContainerProvider.Resolve<ISingletonConnectionProvider<TDatabase>>().GetConnection();
                }

                return connection;
            }
            set
            {
                connection = value;
            }
        }

        protected ServiceBase()
        {
        }

        protected ServiceBase(DatabaseConnection connection)
        {
            // This goes through the setter, but a closed connection passed here is still swapped
            // out on first read.
            Connection = connection;
        }

        public void DoInTransaction(Action action)
        {
            Connection.RunInTransaction(action);
        }

        public Task DoInTransactionAsync(Func<Task> action)
        {
            return Connection.RunInTransactionAsync(action);
        }

        /// <summary>
        /// If the token is already cancelled, Task.Run never starts the delegate; once started, the
        /// delegate checks the token once more before running the action.
        /// </summary>
        public Task<TResult> ExecuteAsync<TResult>(Func<TResult> action, CancellationToken token)
        {
            return Task.Run(() =>
            {
                token.ThrowIfCancellationRequested();

                return action.Invoke();
            }, token);
        }
    }
}
