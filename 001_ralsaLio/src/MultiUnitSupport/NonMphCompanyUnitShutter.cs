/*
 * Registers the base shutter, unchanged, for the Package and MServer sync types.
 */
using ralsaLio.Constants;
using ralsaLio.Database.Providers;
using ralsaLio.Utils.Attributes;

namespace ralsaLio.MultiUnitSupport
{
    [IocSyncTypeDependency(SyncTypeEnum.Package)]
    [IocSyncTypeDependency(SyncTypeEnum.MServer)]
    internal class NonMphCompanyUnitShutter : CompanyUnitShutterBase
    {
    }
}
