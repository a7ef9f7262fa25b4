/*
 * Prism pub-sub event without data; publishing just notifies subscribers.
 */
using Prism.Events;

namespace ralsaLio.Events
{
    public class SettingsChangedEvent : PubSubEvent
    {
    }
}
