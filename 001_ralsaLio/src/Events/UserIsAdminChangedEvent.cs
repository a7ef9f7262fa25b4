/*
 * Prism event with no payload; subscribers get a bare signal.
 */
using Prism.Events;

namespace ralsaLio.Events
{
    public class UserIsAdminChangedEvent : PubSubEvent
    {
    }
}
