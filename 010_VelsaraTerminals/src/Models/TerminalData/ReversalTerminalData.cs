/*
 * Input for a reversal, identified by its approval code and preauthorization code.
 */
using Velsara.Terminals.Interfaces;

namespace Velsara.Terminals.Models.TerminalData
{
    public class ReversalTerminalData : IReversalTerminalData
    {
        public string ApprovalCode { get; set; }
        public string PreauthorizationCode { get; set; }
    }
}
