/*
 * Settings validation results as plain sequential values, not flags, so one value holds only one
 * failure. None is 0 and PinReset is 16.
 */
namespace ralsaLio.Constants
{
    public enum SettingsInvalidValue
    {
        None,
        EetBusinessPremisesId,
        EetCashRegisterId,
        EetTimeout,
        PinMatch,
        PinNullOrEmpty,
        CashBoxName,
        ServerPort,
        ServerAddress,
        ServerUserName,
        SaleVoucherItemText,
        BackupPass,
        BackupPassMatch,
        BackupToKeep,
        PackagePass,
        PackagePassMatch,
        PinReset,
    }
}
