namespace Velsara.Terminals.Models.Requests
{
    /// <summary>
    /// A request that a terminal network client can send: the B-protocol frame or the Nexo JSON
    /// message.
    /// </summary>
    internal interface ITerminalRequest
    {
    }
}
