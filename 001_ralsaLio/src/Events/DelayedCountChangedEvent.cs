/*
 * Prism pub-sub event whose payload is a single int count.
 */
using Prism.Events;

namespace ralsaLio.Events
{
    public class DelayedCountChangedEvent : PubSubEvent<int>
    {
    }
}
