/*
 * Payload-free Prism event, published and subscribed through the aggregator.
 */
using Prism.Events;

namespace ralsaLio.Events
{
    public class AdminExistsChangedEvent : PubSubEvent
    {
    }
}
