/*
 * Uses the base company property names unchanged for the Package and MServer sync types.
 */
using ralsaLio.Constants;
using ralsaLio.Utils.Attributes;

namespace ralsaLio.AppProperties
{
    [IocSyncTypeDependency(SyncTypeEnum.Package)]
    [IocSyncTypeDependency(SyncTypeEnum.MServer)]
    internal class NonMphCompanyAppPropertyNamesProvider : CompanyAppPropertyNamesProviderBase
    {
    }
}
