/*
 * Exposes a database directory path as a string.
 */
namespace ralsaLio.Database.Providers
{
    public interface IDatabaseDirectoryProvider
    {
        string DatabaseDirectory { get; }
    }
}
