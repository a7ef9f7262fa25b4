/*
 * Result of a connection test; adds nothing to TerminalResult.
 */
namespace Velsara.Terminals.Models.Results
{
    public class TestTerminalResult : TerminalResult
    {
    }
}
