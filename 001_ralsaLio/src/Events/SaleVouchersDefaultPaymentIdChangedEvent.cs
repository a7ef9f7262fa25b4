/*
 * Payload-free Prism event published through the shared event aggregator.
 */
using Prism.Events;

namespace ralsaLio.Events
{
    public class SaleVouchersDefaultPaymentIdChangedEvent : PubSubEvent
    {
    }
}
