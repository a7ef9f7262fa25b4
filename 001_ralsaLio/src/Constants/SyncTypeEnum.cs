/*
 * Synchronization channels MServer, Package and MPohoda, numbered 0 to 2 in the same order as the
 * first three InitTypeEnum members.
 */
namespace ralsaLio.Constants
{
    public enum SyncTypeEnum
    {
        MServer,
        Package,
        MPohoda,
    }
}
