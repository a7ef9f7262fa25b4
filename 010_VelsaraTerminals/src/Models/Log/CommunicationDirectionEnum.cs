/*
 * Marks whether a logged message was sent or received; Sent is default.
 */
namespace Velsara.Terminals.Models.Log
{
    public enum CommunicationDirectionEnum
    {
        Sent,
        Received
    }
}
