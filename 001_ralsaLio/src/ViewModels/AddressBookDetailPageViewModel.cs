/*
 * Backs the page that shows, creates, edits and deletes one business partner. OnNavigatedTo either
 * loads a partner by Guid or builds a new one, and the BusinessPartner setter stores a JSON deep
 * copy that IsFormDirty later compares against. The save, close, ARES lookup and delete commands
 * share the IsBusy flag. Each sets it on entry, clears it in finally, and cannot execute while it
 * is set. When the company syncs with MPohoda, save and delete also mark the record's sync status
 * and push the change to the server after writing it locally.
 */
using ralsaLio.Api;
using ralsaLio.Api.Models;
using ralsaLio.Api.Services;
using ralsaLio.AppCenter;
using ralsaLio.Constants;
using ralsaLio.Exceptions;
using ralsaLio.Models;
using ralsaLio.Models.GlobalDatabase.Tables;
using ralsaLio.Models.Helpers;
using ralsaLio.Navigation;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase;
using ralsaLio.Resources;
using ralsaLio.Services;
using ralsaLio.Services.RecordCountService;
using ralsaLio.Ares;
using ralsaLio.Utils;
using ralsaLio.ViewModels.Helpers;
using ralsaLio.ViewModels.Interfaces;
using ralsaLio.Xml;
using Newtonsoft.Json;
using Plugin.SimpleAudioPlayer;
using Prism.Mvvm;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Threading.Tasks;
using Prism.Commands;
using Velsara.Common.Extensions;
using Xamarin.Forms;
using Plugin.SimpleAudioPlayer.Abstractions;

namespace ralsaLio.ViewModels
{
    public class AddressBookDetailPageViewModel : BindableBase, INavigatedAware, IBusyFlagSupport, IDirtyFlagSupport, IViewModelWithNavigationService
    {
        #region Fields

        /// <summary>
        /// Backing field; assigning through the BusinessPartner property also replaces the
        /// DefaultBusinessPartner snapshot.
        /// </summary>
        private BusinessPartner businessPartner;
        private bool isBusy;
        private string busyMessage;
        /// <summary>
        /// Combined flags from the last failed save validation; None means no field is marked
        /// invalid.
        /// </summary>
        private BusinessPartnerInvalidValue businessPartnerInvalidValue;

        #endregion


        #region Commands

        /// <summary>
        /// Each command is created lazily by its property on first access and then reused.
        /// </summary>
        private DelegateCommand saveBusinessPartnerCommand;
        private DelegateCommand closeBusinessPartnerDetailCommand;
        private DelegateCommand loadDataFromAresCommand;
        private DelegateCommand deleteBusinessPartnerCommand;

        #endregion


        #region Properties

        public INavigationService NavigationService { get; }

        private BusinessPartnerRepository BusinessPartnerRepository { get; }

        public BusinessPartner BusinessPartner
        {
            get => businessPartner;
            set
            {
                if (businessPartner != value)
                {
                    businessPartner = value;
                    // Deep copy by JSON round trip, so later edits to BusinessPartner leave the
                    // snapshot untouched and IsFormDirty can detect them. Only members that
                    // Json.NET serializes end up in the copy.
                    DefaultBusinessPartner =
                        JsonConvert.DeserializeObject<BusinessPartner>(
                            JsonConvert.SerializeObject(businessPartner));
                    RaisePropertyChanged(nameof(BusinessPartner));
                    // Both flags are computed from the current partner, so they are re-raised
                    // whenever it is replaced.
                    RaisePropertyChanged(nameof(IsBusinessPartnerEditable));
                    RaisePropertyChanged(nameof(IsBusinessPartnerDeletable));
                }
            }
        }
        public BusinessPartner DefaultBusinessPartner { get; set; }
        /// <summary>
        /// Filled once in the constructor and not refreshed afterwards.
        /// </summary>
        public bool ExistAnyStockItem { get; set; }
        /// <summary>
        /// Set only by OnNavigatedTo when no partner Guid was passed. After a save it chooses the
        /// navigation parameter and the AppCenter event.
        /// </summary>
        private bool IsNewBusinessPartner { get; set; }
        public bool IsBusinessPartnerEditable
        {
            get
            {
                if (BusinessPartner != null)
                {
                    // A partner that exists only locally (PhId -1) is editable in any sync mode,
                    // and with MPohoda sync every partner is. A read-only user can edit none.
                    // Example: PhId 42 without MPohoda sync gives false for every user.
                    if (BusinessPartner.PhId == -1 || CompanyCacheProvider.Settings.SyncType == SyncTypeEnum.MPohoda)
                    {
                        return !ContainerProvider.Resolve<IReadOnlyUserService>().IsReadOnlyUser;
                    }
                }

                return false;
            }
        }
        public bool IsBusinessPartnerDeletable
        {
            get
            {
                // A partner that has not been saved yet cannot be deleted, even when it is
                // editable.
                return IsBusinessPartnerEditable && !IsNewBusinessPartner;
            }
        }
        public bool IsBusy
        {
            get => isBusy;
            set
            {
                if (isBusy != value)
                {
                    isBusy = value;
                    RaisePropertyChanged(nameof(IsBusy));
                    // The IBusyFlagSupport listeners get the same change as the bound IsBusy
                    // property.
                    RaiseIsFormBusyChanged();

                    if (!isBusy)
                    {
                        // The message is cleared each time work ends, so every operation sets its
                        // own BusyMessage after setting IsBusy.
                        BusyMessage = null;
                    }
                }
            }
        }
        public string BusyMessage
        {
            get => busyMessage;
            set
            {
                if (busyMessage != value)
                {
                    busyMessage = value;
                    RaisePropertyChanged(nameof(BusyMessage));
                }
            }
        }
        public List<Country> CountryList { get; }
        public BusinessPartnerInvalidValue BusinessPartnerInvalidValue
        {
            get { return businessPartnerInvalidValue; }
            set
            {
                if (businessPartnerInvalidValue != value)
                {
                    businessPartnerInvalidValue = value;
                    RaisePropertyChanged(nameof(BusinessPartnerInvalidValue));
                }
            }
        }

        #endregion


        #region Constructor

        public AddressBookDetailPageViewModel(INavigationService navigationService, BusinessPartnerRepository businessPartnerRepository, StockItemRepository stockItemRepository)
        {
            NavigationService = navigationService;
            BusinessPartnerRepository = businessPartnerRepository;
            ExistAnyStockItem = stockItemRepository.ExistAny();
            CountryList = CountryCache.Countries;
        }

        #endregion


        #region SaveBusinessPartnerCommand

        /// <summary>
        /// ObservesProperty re-evaluates CanExecute when IsBusy changes, so the save button is
        /// disabled while any of the four commands is running.
        /// </summary>
        public DelegateCommand SaveBusinessPartnerCommand => saveBusinessPartnerCommand ?? (saveBusinessPartnerCommand = new DelegateCommand(ExecuteSaveBusinessPartnerCommand, CanExecuteSaveBusinessPartnerCommand)
                                                  .ObservesProperty(() => IsBusy));

        /// <summary>
        /// Flow: validate the required fields, check the MPohoda precondition, save locally, export
        /// to MPohoda when that sync is used, then navigate back. As async void, exceptions other
        /// than the record-count limit are not caught here.
        /// </summary>
        private async void ExecuteSaveBusinessPartnerCommand()
        {
            IsBusy = true;
            BusyMessage = Resources.Strings.BusinessPartnerSaving;

            try
            {
                var sb = new StringBuilder();

                var invalidValue = BusinessPartnerInvalidValue.None;
                // Cleared before validating, so fields fixed since the last attempt are no longer
                // marked.
                BusinessPartnerInvalidValue = invalidValue; //reset shows error message and mark control as invalid

                // A partner needs at least one of company name or personal name; the check fails
                // only when both are empty.
                if (string.IsNullOrEmpty(BusinessPartner.CompanyName) && string.IsNullOrEmpty(BusinessPartner.Name))
                {
                    sb.ExtendText(Resources.Strings.CompanyNameAndNameNullOrEmpty);
                    // Flags accumulate. With no names and no city, invalidValue holds both bits
                    // and sb holds both messages.
                    invalidValue |= BusinessPartnerInvalidValue.CompanyNameAndNameNullOrEmpty;
                }

                if (string.IsNullOrEmpty(BusinessPartner.City))
                {
                    sb.ExtendText(Resources.Strings.CityNullOrEmpty);
                    invalidValue |= BusinessPartnerInvalidValue.CityNullOrEmpty;
                }

                if (sb.Length > 0)
                {
                    await DependencyService.Get<IDialogService>().ShowDialogAsync(Resources.Strings.ChangesCanNotBeSaved, sb.ToString(), Resources.Strings.Ok);
                    // The invalid fields are marked only after the dialog is closed, and nothing
                    // is saved.
                    BusinessPartnerInvalidValue = invalidValue;
                    return;
                }

                //Pro MPOHODA je nutne nejdrive provest spojeni s MPohoda serverem, pokud ma nove zaznamy
                if (CompanyCacheProvider.Settings.SyncType == SyncTypeEnum.MPohoda && BusinessPartner.MphSyncStatus == MphSyncStatus.Undefined)
                {
                    // An Undefined status stops the save before anything is written locally.
                    await DependencyService.Get<IDialogService>().ShowDialogAsync(Resources.Strings.Error, Resources.Strings.CompleteSyncBeforeBusinessPartnerEditationRequired, Resources.Strings.Ok);
                    return;
                }

                //pokud se jedna o MPohoda, tak nastavim MphSyncStatus = SetAsModified
                if (CompanyCacheProvider.Settings.SyncType == SyncTypeEnum.MPohoda)
                {
                    BusinessPartnerHelper.SetMphSyncStatusAsModified(BusinessPartner);
                }

                // The insert runs inside record-count processing. If the agenda limit is hit, the
                // catch for AgendaRecordCountLimitExceededException below ends the save without
                // navigating back.
                await ContainerProvider.Resolve<IAgendaRecordCountService<BusinessPartner>>().ExecuteWithRecordCountProcessingEnabled(
                    () =>
                    {
                        BusinessPartnerRepository.InsertOrUpdate(BusinessPartner, true);
                        return Task.CompletedTask;
                    });
                NavigationParameters navParams;

                //v pripade MPohoda je nutne synchronizovat aktualizovany zaznam s MPohoda serverem
                if (CompanyCacheProvider.Settings.SyncType == SyncTypeEnum.MPohoda)
                {
                    if (!DependencyService.Get<IInternetAvailabilityService>().IsOnline())
                    {
                        // This is only a warning: execution continues to the export below.
                        await DependencyService.Get<IDialogService>().ShowDialogAsync(Resources.Strings.Warning, Resources.Strings.BusinessPartnerSyncFailed + " " + Resources.Strings.NoInternetConnection, Resources.Strings.Ok);
                    }

                    BusyMessage = Resources.Strings.BusinessPartnerSyncing;
                    var exportManager = new AddressBookMphExportManager();
                    // Sync info is fetched before SendChange. Failed exports are handed to
                    // ResolveUnsuccessfulBusinessPartnerSynchronization.
                    exportManager.Initialize(await SynchronizationHelper.GetSynchronizationInfoAsync());
                    await exportManager.SendChange(BusinessPartner, ResolveUnsuccessfulBusinessPartnerSynchronization);
                }

                navParams = new NavigationParameters();

                // A new partner is passed back whole so the previous page can add it. An edited
                // one only requests a list refresh.
                if (IsNewBusinessPartner)
                {
                    navParams.Add("NewBusinessPartner", BusinessPartner);
                }
                else
                {
                    navParams.Add("RefreshBusinessPartnerList", true);
                }

                await NavigationService.NavigateBackAsync(navParams);

                // The event is sent only after navigation has completed.
                AppCenterEventService.InvokeEvent(IsNewBusinessPartner ? AppCenterEvent.BusinessPartnerCreated : AppCenterEvent.BusinessPartnerModified);
            }
            catch (AgendaRecordCountLimitExceededException)
            {
                // No dialog is shown here; finally still clears IsBusy.
                return;
            }
            finally
            {
                IsBusy = false;
            }
        }

        private bool CanExecuteSaveBusinessPartnerCommand()
        {
            return !IsBusy;
        }

        #endregion


        #region CloseBusinessPartnerDetailCommand

        public DelegateCommand CloseBusinessPartnerDetailCommand => closeBusinessPartnerDetailCommand ?? (closeBusinessPartnerDetailCommand = new DelegateCommand(ExecuteCloseBusinessPartnerDetailCommand, CanExecuteCloseBusinessPartnerDetailCommand)
                                 .ObservesProperty(() => IsBusy));

        private async void ExecuteCloseBusinessPartnerDetailCommand()
        {
            IsBusy = true;

            try
            {
                // Confirmation is asked only when there are edits. A form that is not editable
                // never counts as dirty.
                if (IsFormDirty)
                {
                    var exit = await DependencyService.Get<IDialogService>().ShowDialogAsync(Resources.Strings.DiscardChanges, ExistingChangesWarning, Resources.Strings.Ok, Resources.Strings.Cancel);

                    if (!exit)
                    {
                        return;
                    }
                }
                await NavigationService.NavigateBackAsync();
            }
            finally
            {
                IsBusy = false;
            }
        }

        private bool CanExecuteCloseBusinessPartnerDetailCommand()
        {
            return !IsBusy;
        }

        #endregion


        #region LoadDataFromAresCommand

        public DelegateCommand LoadDataFromAresCommand => loadDataFromAresCommand ?? (loadDataFromAresCommand = new DelegateCommand(ExecuteLoadDataFromAresCommand, CanExecuteLoadDataFromAresCommand)
                                   .ObservesProperty(() => IsBusy));

        /// <summary>
        /// Fills partner fields from ARES data for the entered identification number, using the
        /// in-memory cache before the network.
        /// </summary>
        private async void ExecuteLoadDataFromAresCommand()
        {
            IsBusy = true;
            BusyMessage = Resources.Strings.AresDataLoading;

            try
            {
                // A malformed number stops the lookup before the cache or the network is touched.
                if (!AresService.IsValidTaxId(BusinessPartner.IdentificationNumber))
                {
                    DependencyService.Get<IDialogService>().ShowNotification(Resources.Strings.InvalidIdentificationNumberFormat);
                    return;
                }

                // Cache first, so a repeated lookup of the same number needs no connection.
                var aresData = GetAresDataFromCache(BusinessPartner.IdentificationNumber);

                if (aresData == null)
                {
                    if (!DependencyService.Get<IInternetAvailabilityService>().IsOnline())
                    {
                        DependencyService.Get<IDialogService>().ShowNotification(Resources.Strings.AresDataLoadFailed + " " + Resources.Strings.NoInternetConnection);
                        return;
                    }

                    aresData = await GetAresDataFromServer(BusinessPartner.IdentificationNumber);
                }

                // Covers both a failed server lookup, which returns null, and data flagged
                // invalid.
                if (aresData == null || !aresData.IsValid)
                {
                    DependencyService.Get<IDialogService>().ShowNotification(Resources.Strings.AresDataLoadFailed);
                    return;
                }

                // Overwrites the partner's fields in place; the user still has to save them.
                BusinessPartnerHelper.SetFromAresData(BusinessPartner, aresData);
                DependencyService.Get<IDialogService>().ShowNotification(Resources.Strings.AresDataLoadSuccess);
            }
            finally
            {
                IsBusy = false;
            }
        }

        private bool CanExecuteLoadDataFromAresCommand()
        {
            return !IsBusy;
        }

        #endregion


        #region DeleteBusinessPartnerCommand

        public DelegateCommand DeleteBusinessPartnerCommand => deleteBusinessPartnerCommand ?? (deleteBusinessPartnerCommand = new DelegateCommand(ExecuteDeleteBusinessPartnerCommand, CanExecuteDeleteBusinessPartnerCommand)
                                      .ObservesProperty(() => IsBusy));

        /// <summary>
        /// Flow: confirm, soft-delete locally under record-count processing, sync the deletion with
        /// MPohoda, then navigate back with a list refresh.
        /// </summary>
        private async void ExecuteDeleteBusinessPartnerCommand()
        {
            IsBusy = true;
            BusyMessage = Resources.Strings.BusinessPartnerDeleting;

            try
            {
                var dialogResult = await DependencyService.Get<IDialogService>().ShowDialogAsync(Resources.Strings.DeleteBusinessPartner, Resources.Strings.DeleteBusinessPartnerRequest, Resources.Strings.Ok, Resources.Strings.Cancel);

                if (!dialogResult)
                {
                    return;
                }

                // Soft delete: the record is updated with IsDeleted set rather than removed.
                BusinessPartner.IsDeleted = true;

                //pokud se jedna o MPohoda, tak nastavim MphSyncStatus = SetAsDeleted
                if (CompanyCacheProvider.Settings.SyncType == SyncTypeEnum.MPohoda)
                {
                    BusinessPartnerHelper.SetMphSyncStatusAsDeleted(BusinessPartner);
                }

                await ContainerProvider.Resolve<IAgendaRecordCountService<BusinessPartner>>().ExecuteWithRecordCountProcessingEnabled(
                    () =>
                    {
                        ContainerProvider.Resolve<BusinessPartnerRepository>().Update(BusinessPartner);
                        return Task.CompletedTask;
                    });

                await AddressBookViewModelHelper.SyncBusinessPartnerDeleteWithMph(BusinessPartner);

                var navParams = new NavigationParameters
                {
                    {"RefreshBusinessPartnerList", true}
                };

                await NavigationService.NavigateBackAsync(navParams);

                AppCenterEventService.InvokeEvent(AppCenterEvent.BusinessPartnerDeleted);
            }
            catch (Exception ex)
            {
                // Any failure is logged and reported in a dialog, including one in the MPohoda
                // sync or the navigation.
                ExceptionService.LogException(ex);
                await DependencyService.Get<IDialogService>().ShowDialogAsync(Resources.Strings.Error, Resources.Strings.DeleteBusinessPartnerFailed, Resources.Strings.Ok);
            }
            finally
            {
                IsBusy = false;
            }
        }

        public bool CanExecuteDeleteBusinessPartnerCommand()
        {
            return !IsBusy;
        }

        #endregion


        #region Helper methods

        /// <summary>
        /// Returns null when this identification number has not been cached yet.
        /// </summary>
        private AresData GetAresDataFromCache(string identificationNumber)
        {
            if (AresCache.AresDatas.ContainsKey(identificationNumber))
            {
                return AresCache.AresDatas[identificationNumber];
            }

            return null;
        }

        private async Task<AresData> GetAresDataFromServer(string identificationNumber)
        {
            var service = new AresService();
            var response = await service.LookupCompanyInfo(identificationNumber);

            // A non-null response from LookupCompanyInfo signals an error: its ErrorString is
            // logged and null is returned. On success the data is read from service.AresData.
            if (response != null)
            {
                ExceptionService.LogException(new AresException(response.ErrorString));
                return null;
            }

            var resultData = service.AresData;

            // Only valid results are cached, so an invalid one is fetched again on the next
            // attempt.
            if (resultData != null && resultData.IsValid)
            {
                AresCache.AresDatas.Add(identificationNumber, resultData);
            }

            return resultData;
        }

        /// <summary>
        /// Failure callback for SendChange. BusinessPartnerDeleted means the server no longer has
        /// the partner, so the local copy is marked deleted in both MphSyncStatus and IsDeleted and
        /// then saved. Any other error only shows a warning with the server message.
        /// </summary>
        private async Task ResolveUnsuccessfulBusinessPartnerSynchronization(MphResponse<BusinessPartnerDto> response)
        {
            if (response.Exception != null && response.Exception.ExceptionType == ErrorCode.BusinessPartnerDeleted)
            {
                await DependencyService.Get<IDialogService>().ShowDialogAsync(Resources.Strings.Error, Resources.Strings.BusinessPartnerDeletedOnServer, Resources.Strings.Ok);
                BusinessPartner.MphSyncStatus = MphSyncStatus.Deleted;
                BusinessPartner.IsDeleted = true;
                ContainerProvider.Resolve<BusinessPartnerRepository>().Update(BusinessPartner);
            }
            else
            {
                await DependencyService.Get<IDialogService>().ShowDialogAsync(Resources.Strings.Warning, Resources.Strings.BusinessPartnerSyncFailed + " " + response.Message, Resources.Strings.Ok);
            }
        }

        #endregion


        #region INavigationAware

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            // An existing partner arrives as a Guid under this key; Get excludes deleted records.
            if (parameters.ContainsKey("AddressBookParameterName"))
            {
                var guid = (Guid)parameters["AddressBookParameterName"];
                BusinessPartner = BusinessPartnerRepository.Get(guid, DeletedRecord.Without);
            }
            else
            {
                // Without the key, the page works on a freshly created partner.
                BusinessPartner = BusinessPartnerHelper.GetNewBusinessPartner();
                IsNewBusinessPartner = true;
            }
        }

        #endregion


        #region IBusyFlagSupport

        public bool IsFormBusy
        {
            get => IsBusy;
        }

        public event PropertyChangedEventHandler IsFormBusyChanged;

        public void RaiseIsFormBusyChanged()
        {
            IsFormBusyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsFormBusy)));
        }

        #endregion


        #region IDirtyFlagSupport

        public bool IsFormDirty
        {
            get
            {
                if (!IsBusinessPartnerEditable)
                {
                    return false;
                }

                // Compares against the snapshot taken when BusinessPartner was assigned, through
                // BusinessPartner.Equals.
                if (!BusinessPartner.Equals(DefaultBusinessPartner))
                {
                    return true;
                }

                return false;
            }
        }

        public string ExistingChangesWarning
        {
            get
            {
                return Resources.Strings.NonSavedChanges;
            }
        }

        /// <summary>
        /// Exit is never blocked from here; confirmation is handled by the close command and the
        /// back handlers.
        /// </summary>
        public Task<bool> IsExitAllowedCheck()
        {
            return Task.FromResult(true);
        }

        public async Task DoAfterIsExitAllowedChecked(bool isExitAllowedResult)
        {
            // Intentionally empty
        }

        #endregion


        #region IViewModelWithNavigationService

        /// <summary>
        /// Asks for confirmation every time, whether or not IsFormDirty is true, unlike the close
        /// command.
        /// </summary>
        public async void OnBackButtonPressed()
        {
            var exit = await DependencyService.Get<IDialogService>().ShowDialogAsync(Resources.Strings.DiscardChanges, ExistingChangesWarning, Resources.Strings.Ok, Resources.Strings.Cancel);

            if (!exit)
            {
                return;
            }

            await NavigationService.NavigateBackAsync();
        }

        /// <summary>
        /// Returns true only when the user confirms discarding changes.
        /// </summary>
        public async Task<bool> OnCloseAppRequested()
        {
            var exitButOk = await DependencyService.Get<IDialogService>().ShowDialogAsync(Resources.Strings.DiscardChanges, ExistingChangesWarning, Resources.Strings.Ok, Resources.Strings.Cancel);

            if (!exitButOk)
            {
                return false;
            }

            return true;
        }

        public async Task OnMenuClicked()
        {
            // The AddressBookDetailPage has no side menu
            await Task.CompletedTask;
        }

        #endregion
    }
}
