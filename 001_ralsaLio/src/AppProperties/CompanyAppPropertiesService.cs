/*
 * Clears the per-company properties of one company unit. Initialize must set the unit id and sync
 * type first. The inherited clear then removes each company-scoped name, prefixed with that unit's
 * id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ralsaLio.Constants;
using ralsaLio.Providers;
using ralsaLio.Utils.Attributes;

namespace ralsaLio.AppProperties
{
    internal class CompanyAppPropertiesService : AppPropertiesServiceBase, ICompanyAppPropertiesService
    {
        private Guid CompanyUnitId { get; set; }
        private SyncTypeEnum SyncType { get; set; }

        public void Initialize(Guid companyUnitId, SyncTypeEnum syncType)
        {
            CompanyUnitId = companyUnitId;
            SyncType = syncType;
        }

        protected override List<string> GetPropertyNames()
        {
            // The prefix matches the way ApplicationProperty stores company-dependent keys: for
            // unit id g, SelectedWarehouseId becomes "g_SelectedWarehouseId", with the Guid in D
            // format.
            return ContainerProvider.Resolve<ICompanyAppPropertyNamesProvider>(SyncType)
                .PropertyNames
                .Select(propertyName => ApplicationProperty.GetKeyWithCompanyUnitId(CompanyUnitId, propertyName))
                .ToList();
        }
    }
}
