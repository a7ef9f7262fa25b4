/*
 * Disposable provider, initialized with a database path and a store-DateTime-as-ticks flag.
 */
using System;

namespace ralsaLio.Database.Providers.ConnectionProviders
{
    public interface ITempConnectionProvider<TDatabase> : IConnectionProvider, IDisposable
        where TDatabase : IDatabase
    {
        void Initialize(string databasePath, bool storeDateTimeAsTicks);
    }
}
