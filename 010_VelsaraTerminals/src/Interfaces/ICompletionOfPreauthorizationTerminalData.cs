/*
 * Describes the input for completing an earlier preauthorization; every member is read-write, so
 * implementers must allow setting them.
 */
namespace Velsara.Terminals.Interfaces
{
    public interface ICompletionOfPreauthorizationTerminalData
    {
        decimal TotalAmount { get; set; }
        string ApprovalCode { get; set; }
        string PreauthorizationCode { get; set; }
        string PrimaryAccountNumber { get; set; }
        string SequenceId { get; set; }
    }
}
