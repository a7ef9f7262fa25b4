/*
 * Notification-only Prism event; publishing passes no data to subscribers.
 */
using Prism.Events;

namespace ralsaLio.Events
{
    public class CameraScannerChangedEvent : PubSubEvent
    {
    }
}
