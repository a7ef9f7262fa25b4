/*
 * Payload-free Prism event; subscribers get a bare notification.
 */
using Prism.Events;

namespace ralsaLio.Events
{
    public class CompanyDatabaseInitializedEvent : PubSubEvent
    {

    }
}
