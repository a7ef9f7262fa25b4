/*
 * Payload-free Prism event; subscribers receive only the notification itself.
 */
using Prism.Events;

namespace ralsaLio.Events
{
    public class OtherAgendasDefaultPaymentIdChangedEvent : PubSubEvent
    {
    }
}
