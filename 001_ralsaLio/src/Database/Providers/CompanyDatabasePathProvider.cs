/*
 * Reads the file name from the active company unit on each access, so the path follows unit
 * switches.
 */
using ralsaLio.MultiUnitSupport;
using ralsaLio.Providers;

namespace ralsaLio.Database.Providers
{
    public class CompanyDatabasePathProvider : ActiveDatabasePathProviderBase<ICompanyDatabase>
    {
        protected override string DbFileName => ContainerProvider.Resolve<IActiveCompanyUnitCache>().ActiveCompanyUnit.DbFileName;
    }
}
