/*
 * Legal form of a business: NaturalPerson (0) or LegalPerson (1).
 */
namespace ralsaLio.Constants
{
    public enum BusinessLegalFormType
    {
        NaturalPerson,
        LegalPerson,
    }
}
