/*
 * Contract that hands out a DatabaseConnection for SQLite access.
 */
using ralsaLio.Utils;

namespace ralsaLio.Services
{
    public interface ISqliteConnectionProvider
    {
        DatabaseConnection GetConnection();
    }
}
