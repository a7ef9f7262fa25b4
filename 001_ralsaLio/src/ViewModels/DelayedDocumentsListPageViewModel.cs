/*
 * View model for a grouped list of delayed documents, with one group per account and an options
 * menu for each row. Rows are sorted by account and then by delay reason, and each account's rows
 * are wrapped in a DelayedDocumentGridRowGroup. Tapping a row opens an action sheet with Finish,
 * Detail and Delete, depending on user and company settings. Finishing or deleting a document
 * changes the cash box, so after a load or a delete the reserved quantities and the delayed
 * document count are refreshed on a CashBoxPageViewModel, if one exists. Page initialization runs
 * only when the licence check passes.
 */
using ralsaLio.Api.Services;
using ralsaLio.Controls;
using ralsaLio.License.Extensions;
using ralsaLio.Models;
using ralsaLio.Models.GridRowGroups;
using ralsaLio.Models.QueryParams;
using ralsaLio.Navigation;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase;
using ralsaLio.Resources;
using ralsaLio.Services;
using ralsaLio.Services.Documents;
using ralsaLio.Utils;
using ralsaLio.ViewModels.BaseViewModels;
using ralsaLio.ViewModels.Interfaces;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace ralsaLio.ViewModels
{
    public class DelayedDocumentsListPageViewModel : GridPageViewModelBase<DelayedDocumentGridRow, DelayedDocumentService, QueryParamsBase, DelayedDocumentGridRowGroup>
        , ILicenceProtectedViewModel
        , IViewModelWithNavigationService
    {
        private DelayedDocumentRepository repository;
        /// <summary>
        /// Resolved from the container on first use and then cached in the field. Only the delete
        /// path uses it.
        /// </summary>
        private DelayedDocumentRepository Repository => repository ?? (repository = ContainerProvider.Resolve<DelayedDocumentRepository>());
        public override string NoRecordsText => Strings.NoAvailableDelayedDocuments;

        public INavigationService NavigationService { get; }
        public DelayedDocumentsListPageViewModel(INavigationService navigationService)
        {
            NavigationService = navigationService;
        }

        /// <summary>
        /// Sorting first by the same key that GetGroupTitle returns keeps each account's rows
        /// together. Within an account, rows are ordered by DelayReason, so account "A" rows come
        /// before account "B" rows, each sorted by reason.
        /// </summary>
        protected override IOrderedEnumerable<DelayedDocumentGridRow> SortItems(IEnumerable<DelayedDocumentGridRow> items)
        {
            return items.OrderBy(GetGroupTitle).ThenBy(x => x.DelayReason);
        }

        protected override DelayedDocumentGridRowGroup GetGroupedCollection(IGrouping<string, DelayedDocumentGridRow> grouping)
        {
            return new DelayedDocumentGridRowGroup(grouping.Key, grouping);
        }

        /// <summary>
        /// Rows with the same AccountNormalized value share one group, and that value becomes the
        /// group title.
        /// </summary>
        protected override string GetGroupTitle(DelayedDocumentGridRow entity)
        {
            return entity.AccountNormalized;
        }

        /// <summary>
        /// Setting IsBusy makes CanExecuteShowActionSheetCommand return false, which disables
        /// ShowActionSheetCommand so a second tap cannot open another sheet. Buttons are added in
        /// the order Finish, Detail, Delete, and only Detail is always present.
        /// </summary>
        private async void ShowActionSheet(DelayedDocumentGridRow delayedDocumentGridRow)
        {
            IsBusy = true;

            var buttonsList = new CancelableActionSheetButtons();
            AddFinishCommandToActionSheet(delayedDocumentGridRow, buttonsList);
            AddShowDetailCommandToActionSheet(delayedDocumentGridRow, buttonsList);
            AddDeleteCommandToActionSheet(delayedDocumentGridRow, buttonsList);

            await DependencyService.Get<IDialogService>().DisplayActionSheetAsync(Strings.Options, buttonsList.ToArray());

            IsBusy = false;
        }

        private void AddFinishCommandToActionSheet(DelayedDocumentGridRow delayedDocumentGridRow, List<IActionSheetButton> actionList)
        {
            // Read-only users never get the Finish button.
            if (ContainerProvider.Resolve<IReadOnlyUserService>().IsReadOnlyUser)
            {
                return;
            }

            IActionSheetButton button = ActionSheetButton.CreateButton(Strings.Finish, () => FinishDelayedDocument(delayedDocumentGridRow.Id));
            actionList.Add(button);
        }

        private void AddShowDetailCommandToActionSheet(DelayedDocumentGridRow delayedDocumentGridRow, List<IActionSheetButton> actionList)
        {
            IActionSheetButton button = ActionSheetButton.CreateButton(Strings.Detail, () => ShowDetail(delayedDocumentGridRow.Id));
            actionList.Add(button);
        }

        private void AddDeleteCommandToActionSheet(DelayedDocumentGridRow delayedDocumentGridRow, List<IActionSheetButton> actionList)
        {
            // Delete is offered only when the DeleteRecordsSecured setting is on and the user is
            // not read-only. If either check fails, the button is left out.
            if (!CompanyCacheProvider.Settings.DeleteRecordsSecured)
            {
                return;
            }

            if (ContainerProvider.Resolve<IReadOnlyUserService>().IsReadOnlyUser)
            {
                return;
            }

            IActionSheetButton button = ActionSheetButton.CreateButton(Strings.Delete, () => DeleteDelayedDocument(delayedDocumentGridRow));
            actionList.Add(button);
        }

        private async void FinishDelayedDocument(Guid documentId)
        {
            // If the service returns false, the method returns and the user stays on this page.
            bool canBeDocumentFinished = await ContainerProvider.Resolve<DelayedDocumentService>().ResolveItemsRefferingDeletedStockItem(documentId);
            if (!canBeDocumentFinished)
            {
                return;
            }
            // The same key is checked in OnNavigatedTo, which forwards it to CashBoxPage.
            var navigationParams = new NavigationParameters
            {
                { "DelayedDocumentFinished", documentId }
            };
            // The leading "../" uses Prism relative navigation to leave this page and go to
            // CashBoxPage.
            await NavigationService.NavigateToAsync("../CashBoxPage", navigationParams);
        }

        private async void ShowDetail(Guid documentId)
        {
            var navigationParams = new NavigationParameters
            {
                { "documentId", documentId }
            };
            // The detail page receives the id under the "documentId" key.
            await NavigationService.NavigateToAsync("DelayedDocumentDetailPage", navigationParams);
        }

        private async void DeleteDelayedDocument(DelayedDocumentGridRow delayedDocumentGridRow)
        {
            // If the user cancels, nothing is deleted and the list is unchanged.
            var dialogResult = await DependencyService.Get<IDialogService>()
                                                       .ShowDialogAsync(Strings.DeleteDocument, Strings.DeleteDocumentQ,
                                                                       Strings.Ok, Strings.Cancel);
           
            if (dialogResult)
            {
                //Pri zmazaní dokumentu opäť musíme aktualizovať rezervované počty.
                bool canBeDocumentDeleted = ContainerProvider.Resolve<SaleVoucherService>().CanDeleteDocumentFromDelayedDocuments(delayedDocumentGridRow.Id);
                // The row is deleted from the repository and removed from the displayed groups
                // first. Only then are the cash box quantities refreshed, so they reflect the list
                // without this document.
                if (canBeDocumentDeleted)
                {
                    Repository.Delete(delayedDocumentGridRow.Id);
                    await RemoveFromGroupedCollection(delayedDocumentGridRow.Id);
                    ActualizeQuantitiesOnCashBoxPageViewModel();
                }
                else
                {
                    // Passing null as the cancel text shows an information dialog with only an OK
                    // button.
                    await DependencyService.Get<IDialogService>()
                        .ShowDialogAsync(Strings.DeleteDocument, Strings.DelayedDocumentCanNotBeDeletedBecauseInvalidQuantity,
                                        Strings.Ok,
                                        null);
                   
                }
            }
        }

        /// <summary>
        /// Runs after items load and refreshes the cash box figures, then returns the items
        /// unchanged.
        /// </summary>
        protected override Task<IEnumerable<DelayedDocumentGridRow>> AfterItemsLoadedAdditionalProcessing(IEnumerable<DelayedDocumentGridRow> newItems)
        {
            ActualizeQuantitiesOnCashBoxPageViewModel();
            return Task.FromResult(newItems);
        }

        /// <summary>
        /// Static because it uses no state of this view model. If GetViewModelInstance returns
        /// null, nothing is refreshed.
        /// </summary>
        private static void ActualizeQuantitiesOnCashBoxPageViewModel()
        {
            var cashBoxPageViewModel = ViewModelHelpers.GetViewModelInstance<CashBoxPageViewModel>(false);
            if (cashBoxPageViewModel != null)
            {
                //Pri otvorení stránky DelayedDocumentsListPage sa nastavia auto položky na KASE. Je to spravene v ExecuteInitializeViewModel.
                //Z toho dôvodu tu nemusím znova nastavovať. Ale pre istotu to tu je. Napriklad, keď sa vymaže jedna polozka na stránke, tak sa
                //nemení count na hlavnej stránke.
                cashBoxPageViewModel.ActualizeReservedQuantitiesCommand.Execute();
                // Keeps the delayed document count on the cash box page matching the list after a
                // delete.
                cashBoxPageViewModel.SetDelayedDocumentsCount();
            }
        }

        #region Overrides of NonGroupedListPageViewModelBase<DelayedDocument,IGridRowData>

        /// <summary>
        /// Tells the base class to fill GroupedCollection using GetGroupTitle and
        /// GetGroupedCollection.
        /// </summary>
        public override bool IsGrouped => true;
       
        /// <summary>
        /// When ResolveLicence returns false, base initialization is skipped, so no items are
        /// loaded.
        /// </summary>
        protected override async Task ExecuteInitializeViewModel()
        {
            var canPageBeShown = await this.ResolveLicence();
            if (!canPageBeShown)
            {
                return;
            }

            await base.ExecuteInitializeViewModel();
        }

        #endregion

        #region Commands
        private DelegateCommand<DelayedDocumentGridRow> showActionSheetCommand;
        /// <summary>
        /// Created on first access. ObservesProperty re-evaluates CanExecute whenever IsBusy
        /// changes, which re-enables the command when the sheet closes.
        /// </summary>
        public DelegateCommand<DelayedDocumentGridRow> ShowActionSheetCommand => showActionSheetCommand ?? (showActionSheetCommand = new DelegateCommand<DelayedDocumentGridRow>(ShowActionSheet, CanExecuteShowActionSheetCommand).ObservesProperty(() => IsBusy));
        private bool CanExecuteShowActionSheetCommand(DelayedDocumentGridRow row)
        {
            return !IsBusy;
        }
        #endregion
        #region Overrides of ViewModelBase

        /// <summary>
        /// Because of the else-if, when both keys are present only the deletion is handled. A
        /// deleted id is removed only when the grouped collection has entries. A finished document
        /// forwards the same parameters to CashBoxPage.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            if (parameters.ContainsKey("DelayedDocumentDeleted") && GroupedCollection.Count > 0)
            {
                var id = parameters.GetValue<Guid>("DelayedDocumentDeleted");
                await RemoveFromGroupedCollection(id);
            }
            else if (parameters.ContainsKey("DelayedDocumentFinished"))
            {
                await NavigationService.NavigateToAsync("../CashBoxPage", parameters);
            }
           
        }
        #endregion
    }
}
