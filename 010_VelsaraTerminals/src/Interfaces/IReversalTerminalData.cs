/*
 * Holds the codes a reversal uses to refer to an earlier transaction.
 */
namespace Velsara.Terminals.Interfaces
{
    public interface IReversalTerminalData
    {
        string ApprovalCode { get; set; }
        string PreauthorizationCode { get; set; }
    }
}
