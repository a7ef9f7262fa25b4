/*
 * How a unit is identified: by identification number or by key.
 */
namespace ralsaLio.Constants
{
    public enum UnitIdentificationType
    {
        IdentificationNumber,
        Key,
    }
}
