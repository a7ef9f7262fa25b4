/*
 * Groups BusinessPartnerSimple rows under an optional title; both constructors only forward to
 * GridRowGroupBase, which supplies the Guid-based duplicate settings.
 */
using System.Collections.Generic;

namespace ralsaLio.Models.GridRowGroups
{
    public class BusinessPartnerGridRowGroup : GridRowGroupBase<BusinessPartnerSimple>
    {
        public BusinessPartnerGridRowGroup() : base()
        {
        }

        public BusinessPartnerGridRowGroup(string title, IEnumerable<BusinessPartnerSimple> collection) : base(title, collection)
        {
        }
    }
}
