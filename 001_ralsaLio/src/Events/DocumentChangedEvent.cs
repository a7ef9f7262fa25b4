/*
 * Payload-free Prism event; handlers are parameterless actions.
 */
using Prism.Events;

namespace ralsaLio.Events
{
    public class DocumentChangedEvent : PubSubEvent
    {

    }
}
