/*
 * Prism pub-sub event with no payload, used purely as a signal.
 */
using Prism.Events;

namespace ralsaLio.Events
{
    public class HamburgerIconChangedEvent : PubSubEvent
    {
    }
}
