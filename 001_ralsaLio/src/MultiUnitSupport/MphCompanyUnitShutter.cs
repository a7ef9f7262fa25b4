/*
 * The shutter for units with the MPohoda sync type. It inserts the logout service's Logout call
 * into the base closing sequence before the closed events are published.
 */
using ralsaLio.Utils.Attributes;
using System.Threading.Tasks;
using ralsaLio.Api.Services;
using ralsaLio.Constants;
using ralsaLio.Providers;

namespace ralsaLio.MultiUnitSupport
{
    [IocSyncTypeDependency(SyncTypeEnum.MPohoda)]
    class MphCompanyUnitShutter : CompanyUnitShutterBase
    {
        protected override Task Logout()
        {
            return ContainerProvider.Resolve<IMphLogoutService>().Logout();
        }
    }
}
