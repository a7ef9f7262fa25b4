using ralsaLio.Utils;

namespace ralsaLio.Services
{
    /// <summary>
    /// Provide SQLite database connection for the application on specific platform.
    /// </summary>
    public abstract class SqliteConnectionProviderBase : ISqliteConnectionProvider
    {
        /// <summary>
        /// Extenstion of databse file.
        /// </summary>
        public static string DbFileExtension => ".sqlite";

        /// <summary>
        /// Opens a connection to the platform database path with secure set to false.
        /// </summary>
        public DatabaseConnection GetConnection()
        {
            return DatabaseConnection.GetConnection(GetDatabasePath(), secure: false);
        }

        /// <summary>
        /// Gets an absolute path to the file of database.
        /// </summary>
        public abstract string GetDatabasePath();

        /// <summary>
        /// Checks the file name and returns true if that file is a database.
        /// </summary>
        public abstract bool IsDbFile(string path);
    }
}
