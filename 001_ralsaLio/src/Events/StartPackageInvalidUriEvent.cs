/*
 * Payload-free Prism event; handlers receive only the bare notification.
 */
using Prism.Events;

namespace ralsaLio.Events
{
    public class StartPackageInvalidUriEvent : PubSubEvent
    {
    }
}
