/*
 * Prism event with no payload, published through the shared aggregator.
 */
using Prism.Events;

namespace ralsaLio.Events
{
    public class CompanyClosedEvent : PubSubEvent
    {
    }
}
