/*
 * Migration contract: set up with the default or a given connection, initialize the database
 * asynchronously, check for pending migrations, and raise three migration events.
 */
using ralsaLio.Database.Connections;
using Velsara.Common.Migration;
using System;
using System.Threading.Tasks;

namespace ralsaLio.Migration
{
    public interface IMigrationService
    {
        void InitializeWithDefaultConnection();
        void Initialize(DatabaseConnection connection);
        Task<Exception> InitializeDatabase();
        bool ExistsPendingMigration();
        event MigrationsStartedHandler MigrationsStarted;
        event MigrationBeganHandler MigrationBegan;
        event MigrationProgressChangedHandler MigrationProgressChanged;
    }
}
