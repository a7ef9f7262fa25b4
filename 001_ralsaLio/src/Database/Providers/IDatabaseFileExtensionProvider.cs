/*
 * Exposes the database file extension as a string.
 */
namespace ralsaLio.Database.Providers
{
    internal interface IDatabaseFileExtensionProvider
    {
        string Extension { get; }
    }
}
