/*
 * Extends the company-scoped property names with seven rights-related keys for the MPohoda sync
 * type.
 */
using ralsaLio.Constants;
using ralsaLio.Utils.Attributes;

namespace ralsaLio.AppProperties
{
    [IocSyncTypeDependency(SyncTypeEnum.MPohoda)]
    internal class MphCompanyAppPropertyNamesProvider : CompanyAppPropertyNamesProviderBase
    {
        private System.Collections.Generic.List<string> propertyNames;

        public override System.Collections.Generic.List<string> PropertyNames
        {
            get
            {
                // The list is built on first read and then cached. base.PropertyNames returns the
                // base's own list object, so the seven names are added to that same instance. The
                // null check keeps them from being added again on later reads.
                if (this.propertyNames == null)
                {
                    this.propertyNames = base.PropertyNames;
                    this.propertyNames.Add(AppPropertyNames.MphModifiedDateOfRights);
                    this.propertyNames.Add(AppPropertyNames.MphCurrentHasAccessToDocumentsOfOtherUsers);
                    this.propertyNames.Add(AppPropertyNames.MphNewHasAccessToDocumentsOfOtherUsers);
                    this.propertyNames.Add(AppPropertyNames.MphCurrentWarehouseRights);
                    this.propertyNames.Add(AppPropertyNames.MphNewWarehouseRights);
                    this.propertyNames.Add(AppPropertyNames.MphCurrentIsAdmin);
                    this.propertyNames.Add(AppPropertyNames.MphNewIsAdmin);
                }

                return this.propertyNames;
            }
        }
    }
}
