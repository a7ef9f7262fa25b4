/*
 * Notification-only Prism event carrying no data to its subscribers.
 */
using Prism.Events;

namespace ralsaLio.Events
{
    public class RefreshDelayedDocumentsCountEvent : PubSubEvent
    {
    }
}
