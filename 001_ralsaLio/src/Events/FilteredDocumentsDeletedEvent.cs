/*
 * Prism event with no payload; publishing only signals subscribers.
 */
using Prism.Events;

namespace ralsaLio.Events
{
    public class FilteredDocumentsDeletedEvent : PubSubEvent
    {
    }
}
