/*
 * Registration number kinds: None 0, SerialNumber 1, Batch 2.
 */
namespace ralsaLio.Constants
{
    public enum RegistrationNumberType
    {
        None,
        SerialNumber,
        Batch,
    }
}
