/*
 * Input for a purchase: the total amount, the document number, and switches that allow partial
 * approval and preauthorization.
 */
using Velsara.Terminals.Interfaces;

namespace Velsara.Terminals.Models.TerminalData
{
    public class PaymentTerminalData : IPurchaseTerminalData
    {
        public decimal TotalAmount { get; set; }
        public string DocumentNumber { get; set; }
        public bool IsPartialApprovementEnabled { get; set; }
        public bool IsPreauthorizationEnabled { get; set; }
    }
}
