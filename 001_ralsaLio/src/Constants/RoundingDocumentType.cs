/*
 * Document rounding modes: None, or a direction (Math, Up or Down) combined with a step of one,
 * half or tenth.
 */
namespace ralsaLio.Constants
{
    public enum RoundingDocumentType
    {
        None,
        Math2One,
        Math2Half,
        Math2Tenth,
        Up2One,
        Up2Half,
        Up2Tenth,
        Down2One,
        Down2Half,
        Down2Tenth,
    }
}
