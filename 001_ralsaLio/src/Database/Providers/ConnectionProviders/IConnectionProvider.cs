/*
 * Hands out a DatabaseConnection, makes sure a connection is open, and closes it.
 */
using ralsaLio.Database.Connections;

namespace ralsaLio.Database.Providers.ConnectionProviders
{
 public interface IConnectionProvider
    {
        DatabaseConnection GetConnection();
        void EnsureOpenedConnection();
        void Close();
    }
}
