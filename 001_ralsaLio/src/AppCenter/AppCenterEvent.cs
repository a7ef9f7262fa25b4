/*
 * Event kinds stored in a byte, covering licence check outcomes and user actions. Members without
 * a value follow the previous one, so LicenseValid is 0, LicenceNotFound is 3 and
 * PaymentTerminalUsed is 8.
 */
namespace ralsaLio.AppCenter
{
    public enum AppCenterEvent : byte
    {
        LicenseValid,
        IcoInvalid,
        CustomerNotFound = 2,
        LicenceNotFound,
        LicenceExpired,
        DicInvalid,
        IcoInvalidLicenceValid,
        AboutPageOpened,
        PaymentTerminalUsed,
        BusinessPartnerCreated,
        BusinessPartnerModified = 10,
        BusinessPartnerDeleted = 11,
        Print = 12,
        PrinterSettings = 13,
        CameraScannerUsed = 14,
        Sync = 15,
        DocumentCreated = 16,
    }
}
