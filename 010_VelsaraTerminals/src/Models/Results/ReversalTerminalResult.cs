/*
 * Result of a reversal; adds nothing to TerminalResult.
 */
using Newtonsoft.Json;

namespace Velsara.Terminals.Models.Results
{
    public class ReversalTerminalResult : TerminalResult
    {
    }
}
