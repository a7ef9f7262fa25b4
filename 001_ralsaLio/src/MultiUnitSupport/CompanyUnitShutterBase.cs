/*
 * Closes the active company unit. It marks the unit inactive in the global database, closes the
 * shared company database connection, clears document app properties and runs the Logout hook. The
 * closed events are published last, after all cleanup has finished.
 */
using ralsaLio.AppProperties;
using ralsaLio.Database.Providers;
using ralsaLio.Database.Providers.ConnectionProviders;
using ralsaLio.Events;
using ralsaLio.Models.GlobalDatabase.Tables;
using ralsaLio.Providers;
using ralsaLio.Utils.Attributes;
using System.Threading.Tasks;
using ralsaLio.Database;
using Xamarin.Forms;

namespace ralsaLio.MultiUnitSupport
{
    [IocRegisterIncludingInterfacesAsMultiInstance]
    abstract class CompanyUnitShutterBase : ICompanyUnitShutter
    {
        public async Task CloseActiveCompanyUnit()
        {
            CompanyUnit activeCompanyUnit = ContainerProvider.Resolve<IActiveCompanyUnitCache>().ActiveCompanyUnit;
            await ContainerProvider.Resolve<ICompanyUnitUpdater>().SetAsInactive(activeCompanyUnit);
            ContainerProvider.Resolve<ISingletonConnectionProvider<ICompanyDatabase>>().Close();
            await ContainerProvider.Resolve<IDocumentAppPropertiesService>().ClearAppPropertiesAsync();
            await Logout();

            EventSystem.Publish<ActiveCompanyChangedEvent>();
            EventSystem.Publish<CompanyClosedEvent>();
        }

        /// <summary>
        /// The base version does nothing. Subclasses registered for a sync type override it to add
        /// a logout step.
        /// </summary>
        protected virtual Task Logout()
        {
            return Task.CompletedTask;
        }
    }
}
