/*
 * Prism event whose payload is a single Guid value.
 */
using Prism.Events;
using System;

namespace ralsaLio.Events
{
    public class CompanyUnitDeletedEvent : PubSubEvent<Guid>
    {

    }
}
