/*
 * Prism event whose subscribers receive an IEntity payload.
 */
using ralsaLio.Models.Interfaces;
using Prism.Events;

namespace ralsaLio.Events
{
    public class DocumentDeletedEvent : PubSubEvent<IEntity>
    {
    }
}
