/*
 * Sync package kinds: none, import, export or confirmation.
 */
namespace ralsaLio.Constants
{
    public enum SyncPackageType
    {
        None,
        Import,
        Export,
        Confirmation,
    }
}
