/*
 * Notification-only Prism event with no payload for subscribers.
 */
using Prism.Events;

namespace ralsaLio.Events
{
    public class CompanyOpenedEvent : PubSubEvent
    {
    }
}
