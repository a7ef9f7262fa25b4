/*
 * Supplies the base list of property names stored per company unit; ApplicationProperty prefixes
 * them with the active unit id, and CompanyAppPropertiesService clears them. Each provider object
 * gets its own list when it is created, and overriding providers may extend it.
 */
using ralsaLio.Utils.Attributes;

namespace ralsaLio.AppProperties
{
    [IocRegisterIncludingInterfacesAsSingleton]
    internal abstract class CompanyAppPropertyNamesProviderBase : ICompanyAppPropertyNamesProvider
    {
        public virtual System.Collections.Generic.List<string> PropertyNames { get; } = new System.Collections.Generic.List<string>
        {
            AppPropertyNames.SelectedSearchType,
            AppPropertyNames.SelectedWarehouseType,
            AppPropertyNames.SelectedWarehouseId,
            AppPropertyNames.SelectedPeriodType,
            AppPropertyNames.SaleVouchersDefaultPaymentMethodId,
            AppPropertyNames.OtherAgendasDefaultPaymentMethodId,
            AppPropertyNames.ReportsFilter,
            AppPropertyNames.SaleVoucherFilter,
            AppPropertyNames.IssueSlipFilter,
        };
    }
}
