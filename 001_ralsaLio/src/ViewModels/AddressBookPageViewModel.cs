/*
 * Decides what tapping a partner on the address book list does. A partner that exists only locally
 * (PhId -1), or any partner under MPohoda sync, opens an action sheet with Detail and, for users
 * who are not read-only, Delete. Other partners go straight to the detail page. Delete loads the
 * full record, soft-deletes it under record-count processing, syncs the deletion with MPohoda, and
 * removes the entry from the grouped list inherited from AddressBookBaseViewModel.
 */
using Prism.Commands;
using Prism.Services;
using Velsara.Common.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ralsaLio.Api.Services;
using ralsaLio.Constants;
using ralsaLio.Controls;
using ralsaLio.Models;
using ralsaLio.Models.Helpers;
using ralsaLio.AppCenter;
using ralsaLio.Api;
using ralsaLio.Api.Models;
using ralsaLio.Repositories.CompanyDatabase;
using Xamarin.Forms;
using ralsaLio.Navigation;
using ralsaLio.Providers;
using ralsaLio.Services;
using ralsaLio.Utils;
using ralsaLio.ViewModels.Helpers;

namespace ralsaLio.ViewModels
{
    public class AddressBookPageViewModel: AddressBookBaseViewModel
    {
        public AddressBookPageViewModel(Prism.Navigation.INavigationService navigationService) : base(navigationService)
        {
        }

        /// <summary>
        /// IsBusy stays set while the sheet is open. Afterwards it is cleared only if no factory
        /// reports IsBusy; the Delete factory is created with true, and DeleteBusinessPartner
        /// clears IsBusy in its own finally.
        /// </summary>
        private async void ShowActionSheet(BusinessPartnerSimple businessPartner)
        {
            IsBusy = true;

            var actionSheetButtonFactories = new List<ActionSheetButtonFactory>();

            AddShowDetailCommandToActionSheet(businessPartner, actionSheetButtonFactories);
            AddDeleteCommandToActionSheet(businessPartner, actionSheetButtonFactories);

            var cancelableButtons = new CancelableActionSheetButtons();
            cancelableButtons.AddRange(actionSheetButtonFactories.Select(a => a.ToActionSheetButton()));

            await DependencyService.Get<IDialogService>().DisplayActionSheetAsync(Resources.Strings.Options, cancelableButtons.ToArray());

            if (!actionSheetButtonFactories.Any(a => a.IsBusy))
            {
                IsBusy = false;
            }
        }

        private void AddShowDetailCommandToActionSheet(BusinessPartnerSimple businessPartner, List<ActionSheetButtonFactory> actionSheetButtonFactories)
        {
            // The last argument is false here and true for Delete; ShowActionSheet reads that
            // through the factories' IsBusy.
            var showDetailCommand = new ActionSheetButtonFactory(Resources.Strings.Detail, () => new Task(() => { ShowBusinessPartnerDetail(businessPartner); }), false);
            actionSheetButtonFactories.Add(showDetailCommand);
        }

        private void AddDeleteCommandToActionSheet(BusinessPartnerSimple businessPartner, List<ActionSheetButtonFactory> actionSheetButtonFactories)
        {
            // Read-only users get no Delete entry, which leaves Detail as the only option.
            if (ContainerProvider.Resolve<IReadOnlyUserService>().IsReadOnlyUser)
            {
                return;
            }

            var deleteCommand = new ActionSheetButtonFactory(Resources.Strings.Delete, () => new Task(async () =>
            {
                await DeleteBusinessPartner(businessPartner);
            }), true);
            actionSheetButtonFactories.Add(deleteCommand);
        }

        private async Task DeleteBusinessPartner(BusinessPartnerSimple businessPartnerSimple)
        {
            IsBusy = true;

            try
            {
                var dialogResult = await DependencyService.Get<IDialogService>().ShowDialogAsync(Resources.Strings.DeleteBusinessPartner, Resources.Strings.DeleteBusinessPartnerRequest, Resources.Strings.Ok, Resources.Strings.Cancel);

                if (!dialogResult)
                {
                    return;
                }

                var businessPartnerRepository = ContainerProvider.Resolve<BusinessPartnerRepository>();
                // The list only holds BusinessPartnerSimple, so the full record is loaded by Id. A
                // missing or already deleted record ends the method without a dialog.
                var businessPartner = businessPartnerRepository.Get(businessPartnerSimple.Id, DeletedRecord.Without);

                if (businessPartner == null)
                {
                    return;
                }

                // Soft delete, the same steps as the detail page's delete command.
                businessPartner.IsDeleted = true;

                //pokud se jedna o MPohoda, tak nastavim MphSyncStatus = SetAsDeleted
                if (CompanyCacheProvider.Settings.SyncType == SyncTypeEnum.MPohoda)
                {
                    BusinessPartnerHelper.SetMphSyncStatusAsDeleted(businessPartner);
                }

                await ContainerProvider.Resolve<Services.RecordCountService.IAgendaRecordCountService<BusinessPartner>>().ExecuteWithRecordCountProcessingEnabled(
                    () =>
                    {
                        businessPartnerRepository.Update(businessPartner);
                        return Task.CompletedTask;
                    });

                await AddressBookViewModelHelper.SyncBusinessPartnerDeleteWithMph(businessPartner);

                // Removed from the visible list only after the local update and the sync succeed;
                // an exception skips this and shows the failure dialog instead.
                await RemoveFromGroupedCollection(businessPartnerSimple.Id);

                DependencyService.Get<IDialogService>().ShowNotification(Resources.Strings.BusinessPartnerDeleted);

                AppCenterEventService.InvokeEvent(AppCenterEvent.BusinessPartnerDeleted);
            }
            catch (Exception ex)
            {
                ExceptionService.LogException(ex);
                await DependencyService.Get<IDialogService>().ShowDialogAsync(Resources.Strings.Error, Resources.Strings.DeleteBusinessPartnerFailed, Resources.Strings.Ok);
            }
            finally
            {
                IsBusy = false;
            }
        }

        protected override void ExecuteBusinessPartnerClickCommand(BusinessPartnerSimple businessPartner)
        {
            // Same condition as IsBusinessPartnerEditable on the detail page, but without the
            // read-only check, which is applied to the Delete entry instead.
            if (businessPartner.PhId == -1 || CompanyCacheProvider.Settings.SyncType == SyncTypeEnum.MPohoda)
            {
                ShowActionSheet(businessPartner);
                return;
            }

            ShowBusinessPartnerDetail(businessPartner);
        }
    }
}
