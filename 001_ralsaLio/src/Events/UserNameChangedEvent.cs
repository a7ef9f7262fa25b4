/*
 * Payload-free Prism event, subscribed to with parameterless actions.
 */
using Prism.Events;

namespace ralsaLio.Events
{
    public class UserNameChangedEvent : PubSubEvent
    {
    }
}
