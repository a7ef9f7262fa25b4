/*
 * Three issue slip states; with no explicit values they are 0, 1 and 2.
 */
namespace ralsaLio.Models.Enumerations
{
    public enum IssueSlipStatusEnum
    {
        Unfinished,
        PartiallyFinished,
        Finished
    }
}
