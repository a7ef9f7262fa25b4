/*
 * Tells whether a path points to a database file.
 */
namespace ralsaLio.Database.Services
{
    internal interface IDatabaseFileService
    {
        bool IsDbFile(string path);
    }
}
