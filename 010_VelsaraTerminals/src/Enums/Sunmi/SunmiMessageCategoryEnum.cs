/*
 * Two message categories; Payment is zero and therefore the default value.
 */
namespace Velsara.Terminals.Enums.Sunmi
{
    public enum SunmiMessageCategoryEnum
    {
        Payment,
        Diagnosis
    }
}
