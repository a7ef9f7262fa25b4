/*
 * When a business partner is tapped in the address book, reloads the full record by its id
 * (deleted records excluded) and navigates back with it under the "SelectedBusinessPartner" key so
 * the previous page receives the chosen partner.
 */
using Prism.Commands;
using Prism.Navigation;
using Unity;
using ralsaLio.Constants;
using ralsaLio.Navigation;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase;
using ralsaLio.Services;
using ralsaLio.Utils;
using ralsaLio.Models;
using Unity.Resolution;
using Prism.Navigation.Xaml;
using ralsaLio.MultiUnitSupport;
using ralsaLio.Resources;
using Xamarin.Auth;

namespace ralsaLio.ViewModels
{
    public class AddressBookTransferPageViewModel : AddressBookBaseViewModel
    {

        public AddressBookTransferPageViewModel(INavigationService navigationService) : base(navigationService)
        {
        }

        /// <summary>
        /// Being async void, no caller can await it; the finally block clears IsBusy even if the
        /// lookup or the navigation throws.
        /// </summary>
        protected override async void ExecuteBusinessPartnerClickCommand(BusinessPartnerSimple businessPartnerSimple)
        {
            IsBusy = true;
            try
            {
                var businessPartnerRepository = ContainerProvider.Resolve<BusinessPartnerRepository>();
                var businessPartner = businessPartnerRepository.Get(businessPartnerSimple.Id, DeletedRecord.Without);

                // If no non-deleted record has this id, nothing happens and the page stays open.
                if (businessPartner != null)
                {
                    var parameters = new NavigationParameters
                    {
                        { "SelectedBusinessPartner", businessPartner }
                    };

                    await NavigationService.NavigateBackAsync(parameters);
                }
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
