/*
 * Turns a database file name into a path string.
 */
namespace ralsaLio.Database
{
    public interface IDatabasePathProvider
    {
        string GetPath(string dbFileName);
    }
}
