/*
 * Sends a client-side business partner deletion to the server when MPohoda synchronization is
 * active, and otherwise does nothing. Offline devices and failed sends show a warning dialog,
 * except for an error saying the partner is already deleted, which is taken as success.
 */
using System.Threading.Tasks;
using ralsaLio.Api;
using ralsaLio.Api.Services;
using ralsaLio.Constants;
using ralsaLio.Models;
using ralsaLio.Resources;
using ralsaLio.Services;
using ralsaLio.Utils;
using ralsaLio.Xml;
using Xamarin.Forms;

namespace ralsaLio.ViewModels.Helpers
{
    public static class AddressBookViewModelHelper
    {
        public static async Task SyncBusinessPartnerDeleteWithMph(BusinessPartner businessPartner)
        {
            // Both conditions must hold: MPohoda sync, and the partner marked DeletedOnClient.
            if (CompanyCacheProvider.Settings.SyncType != SyncTypeEnum.MPohoda ||
                businessPartner.MphSyncStatus != MphSyncStatus.DeletedOnClient)
                return;

            // When offline nothing is sent; the user only sees a warning.
            if (DependencyService.Get<IInternetAvailabilityService>().IsOnline() == false)
            {
                await DependencyService.Get<IDialogService>().ShowDialogAsync(
                    Strings.Warning,
                    $"{Strings.BusinessPartnerSyncFailed} {Strings.NoInternetConnection}",
                    Strings.Ok);

                return;
            }

            var exportManager = new AddressBookMphExportManager();
            // The export manager must be initialized with the synchronization info before
            // SendDelete.
            exportManager.Initialize(await SynchronizationHelper.GetSynchronizationInfoAsync());
            await exportManager.SendDelete(businessPartner, ResolveUnsuccessfulBusinessPartnerDelete);
        }

        private static async Task ResolveUnsuccessfulBusinessPartnerDelete(MphException exception)
        {
            // A partner already deleted on the server needs no warning.
            if (exception.ExceptionType == ErrorCode.BusinessPartnerDeleted)
                return;

            await DependencyService.Get<IDialogService>().ShowDialogAsync(
                Strings.Warning,
                $"{Strings.BusinessPartnerSyncFailed} {exception.Message}",
                Strings.Ok);
        }
    }
}
