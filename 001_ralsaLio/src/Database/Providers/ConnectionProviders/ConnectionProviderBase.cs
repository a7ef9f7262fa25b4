using ralsaLio.Database.Connections;
using ralsaLio.Providers;

namespace ralsaLio.Database.Providers.ConnectionProviders
{
    /// <summary>
    /// Holds at most one open connection. It is reopened only when the path or the DateTime storage
    /// mode changes.
    /// </summary>
    public abstract class ConnectionProviderBase<TDatabase> : IConnectionProvider
        where TDatabase : IDatabase
    {
        protected abstract string Path { get; set; }

        private DatabaseConnection Instance { get; set; }
        /// <summary>
        /// Remembers the mode the current Instance was opened with, for comparison in SetInstance.
        /// </summary>
        private bool DateTimeAsTicks { get; set; }
        /// <summary>
        /// Remembers the path the current Instance was opened with, for comparison in SetInstance.
        /// </summary>
        private string OpenedPath { get; set; }

        /// <summary>
        /// The public connection always stores DateTime as text, not as ticks.
        /// </summary>
        public DatabaseConnection GetConnection()
        {
            return GetConnection(Path, false);
        }

        public void EnsureOpenedConnection()
        {
            SetInstance(Path, false);
        }

        /// <summary>
        /// After Close the next GetConnection opens a fresh connection.
        /// </summary>
        public virtual void Close()
        {
            Instance?.Close();
            Instance = null;
        }

        private DatabaseConnection GetConnection(string databasePath, bool storeDateTimeAsTicks)
        {
            SetInstance(databasePath, storeDateTimeAsTicks);

            return Instance;
        }

        /// <summary>
        /// Opens lazily. The comparison uses the path the Instance was opened with, so a singleton whose path moved to
        /// another company unit closes and reopens.
        /// </summary>
        private void SetInstance(string databasePath, bool storeDateTimeAsTicks)
        {
            if (Instance == null)
            {
                SetNewConnection(databasePath, storeDateTimeAsTicks);
                return;
            }

            if (OpenedPath != databasePath
                || DateTimeAsTicks != storeDateTimeAsTicks)
            {
                Instance.Close();
                SetNewConnection(databasePath, storeDateTimeAsTicks);
            }
        }

        /// <summary>
        /// The mode is recorded before the connection opens.
        /// </summary>
        protected virtual void SetNewConnection(string databasePath, bool storeDateTimeAsTicks)
        {
            DateTimeAsTicks = storeDateTimeAsTicks;
            OpenedPath = databasePath;
            Instance = new DatabaseConnection(databasePath, storeDateTimeAsTicks);
        }
    }
}
