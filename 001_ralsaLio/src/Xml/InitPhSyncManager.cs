/*
 * Runs the initial synchronization. The company agenda is synchronized first, then the license is
 * checked, and the base synchronization runs only if the license directive lets initialization
 * continue. Unit identification is always skipped here.
 */
using ralsaLio.Database.Providers.ConnectionProviders;
using ralsaLio.Events;
using ralsaLio.License.ProgramFlowDirectives;
using ralsaLio.License.Services;
using ralsaLio.Resources;
using ralsaLio.Repositories.CompanyDatabase;
using ralsaLio.Utils;
using System.Threading.Tasks;
using ralsaLio.Providers;

namespace ralsaLio.Xml
{
    public class InitPhSyncManager : PhSyncManagerBase
    {
        protected override bool IsUnitIdentificationSkipped => true;
        public InitLicenceProgramFlowDirective LicenceProgramFlowDirective { get; private set; }

        public async override Task<SynchronizationResult> Synchronize()
        {
            await TrySynchronizeAgenda(new SynchronizeAgendaContainer(SynchronizeCompany, SynchronizationExceptionType.Company));
            await CheckLicense();

            if (LicenceProgramFlowDirective.ContinueInit)
            {
                await base.Synchronize();
            }

            return SynchronizationResult;
        }

        private async Task CheckLicense()
        {
            ProgressMessage.Report(Strings.LicenseCheck);
            var licenseService = new InitLicenseService(CompanyCacheProvider.ActiveCompany, CompanyCacheProvider.Settings);
            await licenseService.CheckLicense();
            LicenceProgramFlowDirective = await licenseService.GetLicenceProgramFlowDirective();
            if (LicenceProgramFlowDirective.ContinueInit)
            {
                // The license check is saved to the company database only when initialization
                // continues.
                licenseService.SaveLicenseCheck(CompanyCacheProvider.ActiveCompany,
                    ContainerProvider.Resolve<ISingletonConnectionProvider<Database.ICompanyDatabase>>().GetConnection());
            }
            else
            {
                // When the directive stops initialization, the stored settings and company are
                // deleted and an active-company change is published. The returned result then
                // holds only the company step.
                ContainerProvider.Resolve<SettingsRepository>().Delete(CompanyCacheProvider.Settings.Id);
                ContainerProvider.Resolve<CompanyRepository>().Delete(CompanyCacheProvider.ActiveCompany.Id);
                EventSystem.Publish<ActiveCompanyChangedEvent>();
            }
        }
    }
}
