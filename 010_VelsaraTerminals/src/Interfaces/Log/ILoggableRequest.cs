namespace Velsara.Terminals.Interfaces.Log
{
    /// <summary>
    /// Sent message that can be written to the communication log.
    /// </summary>
    internal interface ILoggableRequest : ILoggableMessage
    {
    }
}
