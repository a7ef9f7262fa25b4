/*
 * Prism event with no payload, subscribed to by parameterless handlers.
 */
using Prism.Events;

namespace ralsaLio.Events
{
    public class DocumentPhSyncStatusChangedEvent : PubSubEvent
    {
    }
}
