/*
 * Prism event whose payload is a CompanyUnit table row.
 */
using ralsaLio.Models.GlobalDatabase.Tables;
using Prism.Events;

namespace ralsaLio.Events
{
    public class CompanyUnitCreatedEvent : PubSubEvent<CompanyUnit>
    {
    }
}
