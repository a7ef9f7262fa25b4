/*
 * Prism pub-sub event carrying no data beyond its occurrence.
 */
using Prism.Events;

namespace ralsaLio.Events
{
    public class CompanyNameChangedEvent : PubSubEvent
    {
    }
}
