/*
 * Decides whether a licence-protected view model may open its agenda, showing a busy message while
 * it checks. It returns true early when the view model is already busy, when the sync type is
 * MPohoda, or when LicenceCache marks protected agendas unlocked. Otherwise it runs the agenda
 * licence check and returns the directive's CanOpenAgenda.
 */
using ralsaLio.License.Services;
using ralsaLio.Resources;
using ralsaLio.Utils;
using ralsaLio.ViewModels.Interfaces;
using System;
using System.Threading.Tasks;

namespace ralsaLio.License.Extensions
{
    /// <summary>
    /// Extensions for ILicenceProtectedViewModel - the licence protected view model.
    /// </summary>
    public static class LicenceProtectedViewModelExtensions
    {
        /// <summary>
        /// Resolves the licence.
        /// </summary>
        /// <param name="viewModel">The view model.</param>
        /// <returns></returns>
        public static async Task<bool> ResolveLicence(this ILicenceProtectedViewModel viewModel)
        {
            // A call made while busy returns true without any check and leaves the busy state
            // untouched, because the finally below is not reached.
            if (viewModel.IsBusy)
            {
                return true;
            }

            viewModel.BusyMessage = Strings.LicenseCheck;
            viewModel.IsBusy = true;
            try
            {
                // agenda can always be opened when MPh is used
                if (CompanyCacheProvider.Settings?.SyncType == Constants.SyncTypeEnum.MPohoda)
                {
                    return true;
                }

                if (LicenceCache.AreLicenceProtectedAgendasUnlocked)
                {
                    return true;
                }

                var licenseService = new AgendaLicenseService(
                    CompanyCacheProvider.ActiveCompany, 
                    CompanyCacheProvider.Settings, 
                    viewModel.NavigationService);

                // CheckLicense must finish before the directive is read; the finally clears the
                // busy state even when either await throws.
                await licenseService.CheckLicense();

                var licenceProgramFlowDirective = await licenseService.GetLicenceProgramFlowDirective();
                return licenceProgramFlowDirective.CanOpenAgenda;
            }
            finally
            {
                viewModel.IsBusy = false;
                viewModel.BusyMessage = string.Empty;
            }
        }
    }
}
