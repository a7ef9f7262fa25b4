/*
 * Shows one delayed document with its items and lets the user finish it, delete it or open a
 * single item's detail. OnNavigatedTo reads the document id from the navigation parameters and
 * loads the document; the Document setter then asks the repository for items whose stock item was
 * deleted, flags them, and raises change notices for the derived payment and operation properties.
 * Selecting an item through ShowItemDetailCommand fills SelectedDocumentItem, which drives the
 * edit-mode, quantity and EET type properties; closing clears it. Finishing and deleting are
 * blocked for read-only users, and both end by navigating back with the document id under a named
 * key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ralsaLio.Api.Services;
using ralsaLio.Eet;
using ralsaLio.Models;
using ralsaLio.Models.Documents;
using ralsaLio.Models.Helpers;
using ralsaLio.Navigation;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase;
using ralsaLio.Resources;
using ralsaLio.Services;
using ralsaLio.Services.Documents;
using ralsaLio.Utils;
using ralsaLio.ViewModels.Interfaces;
using Prism.AppModel;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using Velsara.Common.Extensions;
using Xamarin.Forms;

namespace ralsaLio.ViewModels
{
    public class DelayedDocumentDetailPageViewModel : BindableBase, INavigatedAware, IViewModelWithNavigationService
    {
        private DelayedDocument document;
        private DelayedDocumentItem selectedDocumentItem;

        public DelayedDocumentDetailPageViewModel(DelayedDocumentRepository delayedDocumentRepository, INavigationService navigationService)
        {
            DelayedDocumentRepository = delayedDocumentRepository;
            NavigationService = navigationService;

            // Each command gets its CanExecute check here; the read-only checks are evaluated
            // whenever the command system asks for them.
            CloseDocumentItemDetailCommand = new DelegateCommand(ExecuteCloseDocumentItemDetail, CanExecuteCloseDocumentItemDetail);
            FinishDelayedDocumentCommand = new DelegateCommand(ExecuteFinishDelayedDocument, CanExecuteFinishDelayedDocument);
            DeleteDelayedDocumentCommand = new DelegateCommand(ExecuteDeleteDelayedDocument, CanExecuteDeleteDelayedDocument);
        }
        private DelayedDocumentRepository DelayedDocumentRepository { get; }

        public DelayedDocument Document
        {
            get => document;
            set
            {
                // An assignment equal to the current document returns early, so the deleted-stock
                // lookup and the notices run only when a different document is set.
                if (document == value)
                    return;

                document = value;

                // A null document skips the lookup, but the change notices below are still raised
                // so bound fields refresh.
                if (document != null)
                {
                    // The list is stored so ExecuteFinishDelayedDocument can hand the same ids to
                    // the service that resolves them.
                    IdsOfItemsReferringDeletedStockItem = ContainerProvider.Resolve<DelayedDocumentRepository>()
                        .GetIdsOfDelayedDocumentItemsReferringToDeletedStockItem(document.Id)
                        .ToList();

                    foreach (var item in document.Items)
                    {
                        // Each item whose Id is among the returned Guid values is flagged; for
                        // example, with items A, B, C and returned ids {B}, only B is flagged.
                        // Flags are only set here, never cleared.
                        if (item.Id.In(IdsOfItemsReferringDeletedStockItem.Select(i => i.Guid)))
                        {
                            item.IsItemTemplateDeleted = true;
                        }
                    }
                }

                // SelectedPaymentMethodName, OperationCode and IsOperationVisible are computed
                // from Document and store nothing, so they need explicit notices when it changes.
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(SelectedPaymentMethodName));
                RaisePropertyChanged(nameof(OperationCode));
                RaisePropertyChanged(nameof(IsOperationVisible));
            }
        }

        public Guid DocumentId { get; set; }

        public DelayedDocumentItem SelectedDocumentItem
        {
            get => selectedDocumentItem;
            set
            {
                // There is no equality check: every assignment, including null, raises all four
                // notices.
                selectedDocumentItem = value;

                RaisePropertyChanged();
                RaisePropertyChanged(nameof(IsDocumentItemInEditMode));
                RaisePropertyChanged(nameof(DocumentItemQuantity));
                RaisePropertyChanged(nameof(IsEetItemTypeVisible));
            }
        }

        public bool IsDocumentItemInEditMode => SelectedDocumentItem != null;

        public string SelectedPaymentMethodName
        {
            get
            {
                // Only the first payment is used; with no document or no payments the name is an
                // empty string, and so is a method without a name.
                var payment = Document?.Payments.FirstOrDefault();
                var method = payment != null ? ContainerProvider.Resolve<PaymentMethodService>().GetByPaymentIdentifier(payment) : default;

                return method?.Name ?? string.Empty;
            }
        }

        /// <summary>
        /// Formatted with the general G specifier; empty when no item is selected.
        /// </summary>
        public string DocumentItemQuantity => SelectedDocumentItem == null ? string.Empty : $"{SelectedDocumentItem.Quantity:G}";


        public bool IsEetItemTypeVisible => SelectedDocumentItem != null && SelectedDocumentItem.EetItemType != EetItemType.NotSet;

        public string OperationCode => GetOperationCode(Document?.Operation);

        /// <summary>
        /// False both when the document has no operation id and when the repository returns null or
        /// empty for it.
        /// </summary>
        public bool IsOperationVisible => !string.IsNullOrEmpty(OperationCode);


        private void ShowDelayedDocumentItemDetail(DelayedDocumentItem documentItem)
        {
            SelectedDocumentItem = documentItem;
        }

        private string GetOperationCode(int? operationPhId)
        {
            if (!operationPhId.HasValue)
                return null;

            return ContainerProvider.Resolve<OperationRepository>().GetOperationCodeByPhId(operationPhId.Value);
        }

        #region Commands and their methodes

        #region FinishDelayedDocument

        public DelegateCommand FinishDelayedDocumentCommand { get; set; }

        bool CanExecuteFinishDelayedDocument()
        {
            // Read-only status is queried from the service on each CanExecute call.
            return !ContainerProvider.Resolve<IReadOnlyUserService>().IsReadOnlyUser;
        }

        private async void ExecuteFinishDelayedDocument()
        {
            // The service decides whether items flagged as using deleted stock items may go ahead;
            // a false result stops here without navigating.
            var userConfirmed = await ContainerProvider.Resolve<DelayedDocumentService>()
                .ResolveItemsRefferingDeletedStockItem(IdsOfItemsReferringDeletedStockItem);

            if (!userConfirmed)
                return;

            // This page does not finish the document itself; it returns the id to the previous
            // page under the key DelayedDocumentFinished.
            await NavigationService.NavigateBackAsync(new NavigationParameters
            {
                { "DelayedDocumentFinished", DocumentId }
            });
        }

        #endregion FinishDelayedDocumentCommand

        #region DeleteDelayedDocument

        public DelegateCommand DeleteDelayedDocumentCommand { get; set; }

        bool CanExecuteDeleteDelayedDocument()
        {
            return !ContainerProvider.Resolve<IReadOnlyUserService>().IsReadOnlyUser;
        }

        private async void ExecuteDeleteDelayedDocument()
        {
            // Deletion passes three gates in order: user confirmation, the DeleteRecordsSecured
            // setting, then the sale voucher service check; the row is deleted only when all three
            // pass.
            if (!await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.DeleteDocument, Strings.DeleteDocumentQ, Strings.Ok, Strings.Cancel))
                return;

            // When DeleteRecordsSecured is false, deletion is refused with a notice even after the
            // user confirmed.
            if (!CompanyCacheProvider.Settings.DeleteRecordsSecured)
            {
                await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.DeleteDocument, Strings.DeleteDocumentRestricted, Strings.Ok);
                return;
            }

            if (ContainerProvider.Resolve<SaleVoucherService>().CanDeleteDocumentFromDelayedDocuments(DocumentId))
            {
                // Removed from the repository before navigating back, and the id is reported under
                // DelayedDocumentDeleted.
                DelayedDocumentRepository.Delete(DocumentId);
                await NavigationService.NavigateBackAsync(new NavigationParameters
                {
                    { "DelayedDocumentDeleted", DocumentId }
                });
            }
            else
            {
                // Shown when the sale voucher service refuses deletion of this document.
                await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.DeleteDocument, Strings.DelayedDocumentCanNotBeDeletedBecauseInvalidQuantity, Strings.Ok);
            }
        }

        #endregion DeleteDelayedDocumentCommand

        #region ShowDocumentItemDetailCommand

        /// <summary>
        /// Created on first access and cached in showItemDetailCommand, so later reads return the
        /// same instance.
        /// </summary>
        public Command<DelayedDocumentItem> ShowItemDetailCommand => showItemDetailCommand ??
            (showItemDetailCommand = new Command<DelayedDocumentItem>(s => ShowDelayedDocumentItemDetail(s)));

        Command<DelayedDocumentItem> showItemDetailCommand;

        #endregion ShowDocumentItemDetailCommand

        #region CloseDocumentItemDetailCommand

        public DelegateCommand CloseDocumentItemDetailCommand { get; set; }

        bool CanExecuteCloseDocumentItemDetail()
        {
            return true;
        }

        private void ExecuteCloseDocumentItemDetail()
        {
            // Clearing the selection turns IsDocumentItemInEditMode false and empties the quantity
            // text.
            SelectedDocumentItem = null;
        }

        #endregion CloseDocumentItemDetailCommand

        #region ShowInfo

        /// <summary>
        /// Null until a non-null Document has been set.
        /// </summary>
        private List<GuidHolder> IdsOfItemsReferringDeletedStockItem { get; set; }

        public DelegateCommand ShowInfoCommand => showInfoCommand ?? (showInfoCommand = new DelegateCommand(ExecuteShowInfoCommand, CanExecuteShowInfoCommand));

        private void ExecuteShowInfoCommand()
        {
            DependencyService.Get<IDialogService>().ShowNotification(Strings.DeletedItemTemplateInfo);
        }

        private bool CanExecuteShowInfoCommand()
        {
            return true;
        }

        DelegateCommand showInfoCommand;

        public INavigationService NavigationService { get; }

        #endregion ShowInfo

        #endregion Commands and their methodes

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            // The documentId parameter must be present as a Guid for the unboxing cast to succeed;
            // DocumentId is set before Document so the id is in place for the commands.
            DocumentId = (Guid)parameters["documentId"];
            Document = DelayedDocumentRepository.Get(DocumentId);
        }
    }
}
