/*
 * Prism event without payload, handled by parameterless subscriber actions.
 */
using Prism.Events;

namespace ralsaLio.Events
{
    public class PrinterChangedEvent : PubSubEvent
    {
    }
}
