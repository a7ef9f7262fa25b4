/*
 * Payment outcome carrying the identifiers of a transaction, including partial-approval details
 * and preauthorization references.
 */
namespace Velsara.Terminals.Models.Results
{
    public class PaymentTerminalResult : TerminalResult
    {
        public string VariableSymbol { get; set; }
        public string ApprovalCode { get; set; }
        public bool IsPartialApprovement { get; set; }
        public decimal? PartialApprovementAmount { get; set; }
        public string PreauthorizationCode { get; set; }
        public string PrimaryAccountNumber { get; set; }
        public string SequenceId { get; set; }
    }
}
