/*
 * LicenceValid is 1 and the failures run from -1 to -6; no member is 0.
 */
namespace ralsaLio.License
{
    public enum LicenceState
    {
        IcoInvalidLicenceValid = -6,
        DicInvalid = -5,
        LicenceExpired = -4,
        LicenceNotFound = -3,
        CustomerNotFound = -2,
        IcoInvalid = -1,
        LicenceValid = 1,
    }
}
