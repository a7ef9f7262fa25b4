/*
 * Notification-only Prism event with no payload for its handlers.
 */
using Prism.Events;

namespace ralsaLio.Events
{
    public class ToolbarChangedEvent : PubSubEvent
    {
    }
}
