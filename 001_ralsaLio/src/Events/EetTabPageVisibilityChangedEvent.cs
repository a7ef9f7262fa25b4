/*
 * Prism event whose payload is a single boolean flag.
 */
using Prism.Events;

namespace ralsaLio.Events
{
    public class EetTabPageVisibilityChangedEvent : PubSubEvent<bool>
    {

    }
}
