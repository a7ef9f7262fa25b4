/*
 * Internal Prism event whose payload is a single boolean value.
 */
using Prism.Events;

namespace ralsaLio.Events
{
    internal class SetSellingPriceEvent : PubSubEvent<bool>
    {
    }
}
