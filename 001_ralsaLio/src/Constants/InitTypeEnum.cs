/*
 * Initialization sources: MServer, Package, MPohoda or Backup, numbered 0 to 3.
 */
namespace ralsaLio.Constants
{
    public enum InitTypeEnum
    {
        MServer,
        Package,
        MPohoda,
        Backup,
    }
}
