/*
 * Prism pub-sub event with no payload; subscribers receive only the notification.
 */
using Prism.Events;

namespace ralsaLio.Events
{
    public class ActiveCompanyChangedEvent : PubSubEvent
    {
    }
}
