namespace Velsara.Terminals.Models.Requests.Nexo
{
    /// <summary>
    /// A request, or a request body, serialized into a Nexo JSON message.
    /// </summary>
    internal interface INexoRequest
    {
    }
}
