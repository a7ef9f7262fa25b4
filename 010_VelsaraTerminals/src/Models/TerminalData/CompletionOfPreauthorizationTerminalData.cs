/*
 * Input for completing a preauthorization: the final total amount plus the approval,
 * preauthorization, card-number and sequence references.
 */
using Velsara.Terminals.Interfaces;

namespace Velsara.Terminals.Models.TerminalData
{
    public class CompletionOfPreauthorizationTerminalData : ICompletionOfPreauthorizationTerminalData
    {
        public decimal TotalAmount { get; set; }
        public string ApprovalCode { get; set; }
        public string PreauthorizationCode { get; set; }
        public string PrimaryAccountNumber { get; set; }
        public string SequenceId { get; set; }
    }
}
