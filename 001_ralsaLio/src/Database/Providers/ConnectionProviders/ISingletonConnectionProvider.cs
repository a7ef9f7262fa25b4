/*
 * Connection provider for one database type that can create indices when needed and can run an
 * async action without indices.
 */
using System;
using System.Threading.Tasks;

namespace ralsaLio.Database.Providers.ConnectionProviders
{
    public interface ISingletonConnectionProvider<TDatabase> : IConnectionProvider
        where TDatabase : IDatabase
    {
        void CreateIndicesIfNeeded();
        Task ProcessWithoutIndices(Func<Task> action);
    }
}
