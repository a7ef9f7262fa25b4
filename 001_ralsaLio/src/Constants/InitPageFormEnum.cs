/*
 * Forms of the init page, from sync type selection through login and company selection to backup.
 */
namespace ralsaLio.Constants
{
    public enum InitPageFormEnum
    {
        SyncTypeSelection,
        Package,
        MServer,
        MphLogin,
        MphLoginControlCode,
        MphCompanySelection,
        Backup,
    }
}
