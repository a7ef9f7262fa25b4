/*
 * Internal Prism event whose payload is a ViewModelBusyState instance.
 */
using Prism.Events;
using ralsaLio.Events.Payloads;

namespace ralsaLio.Events
{
    internal class ViewModelBusyStateChangedEvent : PubSubEvent<ViewModelBusyState>
    {
    }
}
