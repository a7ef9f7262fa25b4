/*
 * Adds two bulk actions to the sale voucher list toolbar, both working on every document that
 * matches the current filter. Sending to EET is always offered, and accounting is offered only
 * when the sync type is MServer. Both commands are disabled while the view model is busy or the
 * user is read-only; accounting also needs the CreateCashRegisterDocSecured setting. Each run sets
 * the busy state first, reports progress through busy messages and clears the busy state in
 * finally. The EET run loads eligible documents, drops those with blocked payment statuses, sends
 * them one by one through IEetSendingService, shows a count summary and publishes the documents
 * whose EET status changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ralsaLio.Api;
using ralsaLio.Api.Services;
using ralsaLio.Constants;
using ralsaLio.Eet;
using ralsaLio.Events;
using ralsaLio.Events.Payloads;
using ralsaLio.Models;
using ralsaLio.Models.Documents.SaleVoucher;
using ralsaLio.Models.DocumentFilters;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase;
using ralsaLio.Repositories.CompanyDatabase.Documents;
using ralsaLio.Resources;
using ralsaLio.Services.Eet;
using ralsaLio.Utils;
using ralsaLio.Xml;
using Prism.Commands;
using Velsara.Common.Extensions;
using Velsara.Terminals.Enums;
using Xamarin.Forms;

namespace ralsaLio.Services.ActionToolbars
{
    public class SaleVoucherListActionToolbarProvider : DocumentListActionToolbarProviderBase<Document, DocumentItem, SaleVoucherFilter>
    {
        #region Initializations

        /// <summary>
        /// Backing field for EetSendingService. It is filled on first use.
        /// </summary>
        private IEetSendingService eetSendingService;

        #endregion

        #region Overriden members

        public override string FilterNavigationPageName => "SaleVoucherFilterPage";

        #endregion

        #region Properties

        /// <summary>
        /// Resolved from the container on first access and then cached for the provider's lifetime.
        /// </summary>
        private IEetSendingService EetSendingService =>
            eetSendingService ?? (eetSendingService = ContainerProvider.Resolve<IEetSendingService>());

        /// <summary>
        /// Valid only when the base repository is a SaleVoucherRepository; any other type makes the
        /// cast throw.
        /// </summary>
        private SaleVoucherRepository SaleVoucherRepository => (SaleVoucherRepository)DocumentRepository;

        #endregion

        #region Commands

        private DelegateCommand accountFilteredDocumentsCommand;

        /// <summary>
        /// Created once, so the toolbar item and RaiseCommandsCanExecuteChanged both refer to the
        /// same command.
        /// </summary>
        private DelegateCommand AccountFilteredDocumentsCommand =>
            accountFilteredDocumentsCommand ?? (accountFilteredDocumentsCommand = new DelegateCommand(ExecuteAccountFilteredDocumentsCommand,
                                                    CanExecuteAccountFilteredDocumentsCommand));

        private bool CanExecuteAccountFilteredDocumentsCommand()
        {
            // Needs all three conditions: the view is idle, the secured
            // create-cash-register-document setting is on, and the user is not read-only.
            return !IsViewModelBusy && CompanyCacheProvider.Settings.CreateCashRegisterDocSecured && !ContainerProvider.Resolve<IReadOnlyUserService>().IsReadOnlyUser;
        }

        private DelegateCommand sendFilteredDocumentsToEetCommand;

        private DelegateCommand SendFilteredDocumentsToEetCommand =>
            sendFilteredDocumentsToEetCommand ?? (sendFilteredDocumentsToEetCommand = new DelegateCommand(ExecuteSendFilteredDocumentsToEetCommand,
                                                      CanExecuteSendFilteredDocumentsToEetCommand));

        private bool CanExecuteSendFilteredDocumentsToEetCommand()
        {
            return !IsViewModelBusy && !ContainerProvider.Resolve<IReadOnlyUserService>().IsReadOnlyUser;
        }

        #endregion

        #region Overriden members

        /// <summary>
        /// Keeps the base items, always adds the EET bulk send, and adds accounting only under
        /// MServer sync.
        /// </summary>
        public override IList<ToolbarItem> GetSupportedToolbarItems()
        {
            IList<ToolbarItem> supportedToolbarItems = base.GetSupportedToolbarItems();

            supportedToolbarItems.Add(GetSendToEetToolbarItem());

            if (CompanyCacheProvider.Settings.SyncType == SyncTypeEnum.MServer)
            {
                supportedToolbarItems.Add(GetAccountSaleVouchersToolbarItem());
            }

            return supportedToolbarItems;
        }

        public override void RaiseCommandsCanExecuteChanged()
        {
            // Refreshing these two commands here lets a busy-state change enable or disable them
            // together with the base commands.
            base.RaiseCommandsCanExecuteChanged();

            AccountFilteredDocumentsCommand.RaiseCanExecuteChanged();
            SendFilteredDocumentsToEetCommand.RaiseCanExecuteChanged();
        }

        #endregion

        #region Private members

        private ToolbarItem GetAccountSaleVouchersToolbarItem()
        {
            // Priority 1 places this item after the EET item, which uses priority 0.
            return new ToolbarItem
            {
                Order = ToolbarItemOrder.Secondary,
                Text = Strings.AccountSales,
                Command = AccountFilteredDocumentsCommand,
                Priority = 1
            };
        }

        private ToolbarItem GetSendToEetToolbarItem()
        {
            return new ToolbarItem
            {
                Order = ToolbarItemOrder.Secondary,
                Text = Strings.SendAllDocumentsToEet,
                Command = SendFilteredDocumentsToEetCommand,
                Priority = 0
            };
        }

        private async void ExecuteAccountFilteredDocumentsCommand()
        {
            EventSystem.Publish<ViewModelBusyStateChangedEvent, ViewModelBusyState>(new ViewModelBusyState { IsBusy = true, BusyMessage = Strings.AccountingOfSaleVouchers });

            var dialogService = DependencyService.Resolve<IDialogService>();
            try
            {
                // This early return shows no message, and finally still clears the busy state.
                if (!DocumentRepository.ExistsAnyFiltered(CurrentFilter))
                {
                    //There are no documents
                    return;
                }

                // The repository expression narrows the query, and IsSaleVoucherAccountable then
                // filters the loaded documents in memory.
                var filteredDocuments = await DocumentService.GetFilteredDocuments(CurrentFilter, SaleVoucherRepository.AccountableDocumentsExpression);

                var accountableDocuments = filteredDocuments.Where(SaleVoucherRepository.IsSaleVoucherAccountable).ToList();

                // The confirmation shows the accountable count, which can be 0; confirming still
                // runs the export.
                bool dialogResult = await dialogService.ShowDialogAsync(Strings.Notification,
                    string.Format(Strings.ConfirmAccountingOfSaleVouchers, accountableDocuments.Count), Strings.Yes, Strings.No);
                if (!dialogResult)
                {
                    return;
                }

                var exportManager = new AccountingExportManager(CompanyCacheProvider.Settings.AccountDayByDaySecured);
                var synchronizationInfo = await SynchronizationHelper.GetSynchronizationInfoAsync();

                // The sync number comes from the MServer history, and OverWriteDeviceId is turned
                // off for this export.
                synchronizationInfo.NextSynchronizationNumber = ContainerProvider.Resolve<SynchronizationHistoryRepository>()
                    .GetNextNumber(SyncTypeEnum.MServer);
                synchronizationInfo.OverWriteDeviceId = false;

                // The Progress instance has no handler, so progress reports from the export are
                // not shown.
                await exportManager.ProcessServerExportAsync(synchronizationInfo, accountableDocuments, new Progress<string>());
                dialogService.ShowNotification(Strings.AccountingOfSaleVouchersExportFinished);
            }
            catch (Exception e)
            {
                // Any failure is logged and the user sees only a generic export-failed dialog.
                ExceptionService.LogException(e);
                await dialogService.ShowDialogAsync(Strings.Error, Strings.AccountingOfSaleVouchersExportFailed, Strings.Ok, null);
            }
            finally
            {
                EventSystem.Publish<ViewModelBusyStateChangedEvent, ViewModelBusyState>(new ViewModelBusyState { IsBusy = false });
            }
        }

        private async void ExecuteSendFilteredDocumentsToEetCommand()
        {
            EventSystem.Publish<ViewModelBusyStateChangedEvent, ViewModelBusyState>(new ViewModelBusyState { IsBusy = true });
            try
            {
                // Returns silently when the filter matches nothing; the busy state is cleared in
                // finally.
                if (!DocumentRepository.ExistsAnyFiltered(CurrentFilter))
                {
                    //There are no documents
                    return;
                }

                // Unlike the detail toolbar, this check is called without a document date.
                if (!RalsaLioEetClient.IsEetUsed())
                {
                    await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Error, Strings.EetNotActive, Strings.Ok, null);
                    return;
                }

                EventSystem.Publish<ViewModelBusyStateChangedEvent, ViewModelBusyState>(new ViewModelBusyState
                {
                    IsBusy = true,
                    BusyMessage = Strings.InitializingSendAllDocumentsToEet
                });

                int successCount = 0;
                int errorCount = 0;

                // Document list containing all documents that can be sent to EET
                var documents = await DocumentService.GetFilteredDocumentsWithRelatedEntities(
                              CurrentFilter, SaleVoucherRepository.EetDocumentForSendingExpression);

                // Documents with a payment in a blocked terminal status are skipped. Documents
                // with no payments pass, because All is true on an empty list.
                documents = documents
                    .Where(d => d.Payments.All(p => p.PaymentTerminalStatus.In(SaleVoucherRepository.EetPaymentTerminalStatuses))) // Filter payments > they cannot be in limited payment statuses list
                    .ToList();

                // The count after filtering, used in the progress message and the summary. A count
                // of 0 shows the all-already-sent dialog instead of a summary.
                var totalCount = documents.Count;
                var documentIndex = 0;

                List<Document> documentsWithChangedEetStatus = new List<Document>();

                foreach (var document in documents)
                {
                    documentIndex++;

                    var originalEetStatus = document.EetStatus;

                    // For example, the third of ten documents is shown with index 3 and total 10.
                    EventSystem.Publish<ViewModelBusyStateChangedEvent, ViewModelBusyState>(
                        new ViewModelBusyState
                        {
                            IsBusy = true,
                            BusyMessage = string.Format(Strings.SendAllDocumentsToEetProgressMessage, document.DocumentNumber, documentIndex, totalCount)
                        });

                    EetSendingResultEnum result;
                    try
                    {
                       result = await EetSendingService.SendDocumentToEet(document);
                    }
                    catch (UnauthenticatedException)
                    {
                        // Rethrown to the outer handler, which ends the whole run without a
                        // summary dialog.
                        throw;
                    }
                    catch (NotEnoughRightsException)
                    {
                        // A rights error cancels only this document, and the loop moves on to the
                        // next one.
                        result = EetSendingResultEnum.SendingCanceled;
                    }
                    catch (Exception e)
                    {
                        ExceptionService.LogException(e);

                        // Any other failure is logged and counted as not sent, so one bad document
                        // does not stop the loop.
                        result = EetSendingResultEnum.WasNotSent;
                    }

                    if (result == EetSendingResultEnum.Sent)
                    {
                        successCount++;
                    }
                    else
                    {
                        // EetErrorCode == 1004 -> there was exception in the initialization of the EET client, user should be informed
                        if (document.EetErrorCode == 1004)
                        {
                            // Ends the whole loop. The outer catch shows this message, and the
                            // remaining documents, the summary and the status-changed event are
                            // all skipped.
                            throw new Exception(document.EetResponseDetails?.Error?.Message);
                        }

                        // Every result other than Sent is counted here. With 10 documents, 7 Sent,
                        // 2 WasNotSent and 1 SendingCanceled, the summary shows 10, 7 and 3.
                        errorCount++;
                    }

                    // Only documents whose EET status actually changed are collected for the event
                    // below.
                    if (originalEetStatus != document.EetStatus)
                    {
                        documentsWithChangedEetStatus.Add(document);
                    }
                }

                if (totalCount == 0)
                {
                    await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.SendAllDocumentsToEet, Strings.EetAllDocumentsAlreadySent, Strings.Ok, null);
                }
                else
                {
                    string resultMessage = string.Format(Strings.EetSendAllDocumentsToEetCompletedSummary, totalCount, successCount, errorCount);
                    await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.SendAllDocumentsToEet, resultMessage, Strings.Ok, null);

                    // Listeners are told only when at least one status changed, and only after the
                    // summary dialog is closed.
                    if (documentsWithChangedEetStatus.Any())
                    {
                        EventSystem.Publish<SaleVoucherEetStatusesChangedEvent, List<Document>>(documentsWithChangedEetStatus);
                    }
                }
            }
            catch (UnauthenticatedException)
            {
                // The exception is handled in the scope of this class members
            }
            catch (Exception e)
            {
                // Errors outside the per-document handling are logged and their message is shown
                // to the user.
                ExceptionService.LogException(e);
                await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Error, e.Message, Strings.Ok, null);
            }
            finally
            {
                // Runs on every path, including the early returns and the rethrown authentication
                // error.
                EventSystem.Publish<ViewModelBusyStateChangedEvent, ViewModelBusyState>(new ViewModelBusyState { IsBusy = false });
            }
        }

        #endregion

    }
}
