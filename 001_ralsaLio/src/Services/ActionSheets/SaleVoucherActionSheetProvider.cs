/*
 * Options menu for sale vouchers that adds an EET send action between the detail/delete group and
 * the print actions. Choosing it reloads the voucher and asks for confirmation when the voucher is
 * marked DoNotSend. It then sends the voucher through the EET sending service, copies the
 * resulting statuses back onto the grid row and announces any status change. When the voucher ends
 * in an error status, the user is offered the way to its detail page.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Prism.Navigation;
using Velsara.Common.Extensions;
using Xamarin.Forms;
using ralsaLio.Eet;
using ralsaLio.Events;
using ralsaLio.Exceptions;
using ralsaLio.Models.Documents.SaleVoucher;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase.Documents;
using ralsaLio.Resources;
using ralsaLio.Services.Eet;
using ralsaLio.Utils;
using Velsara.Common.Util;
using ralsaLio.Api.Services;
using Document = ralsaLio.Models.Documents.SaleVoucher.Document;
using Velsara.Terminals.Enums;
using ralsaLio.Api;
using ralsaLio.Constants;
using ralsaLio.Navigation;

namespace ralsaLio.Services.ActionSheets
{
    public class SaleVoucherActionSheetProvider
        : DocumentActionSheetProviderBase<Document, DocumentItem, SaleVoucherGridRow>
    {
        private IEetSendingService eetSendingService;

        private IEetSendingService EetSendingService =>
            eetSendingService ?? (eetSendingService = ContainerProvider.Resolve<IEetSendingService>());

        /// <summary>
        /// Assumes the resolved document repository is a SaleVoucherRepository; the cast throws
        /// InvalidCastException otherwise.
        /// </summary>
        private SaleVoucherRepository SaleVoucherRepository => (SaleVoucherRepository) DocumentRepository;

        protected override string DetailPageNavigationName => "SaleVoucherDetailPage";

        protected override IEnumerable<ActionSheetButtonFactory> GetSupportedActions(
            SaleVoucherGridRow document)
        {
            return Enumerables.ConcatEnumerables(
                GetDetailAndDeleteAction(document),
                GetEetAction(document),
                GetPrintActions(document),
                GetXmlAction(document)
            );
        }

        /// <summary>
        /// The button requires all of the following: a user who is not read-only, EET in use for
        /// the voucher's date, an eligible EET status and an eligible payment terminal status.
        /// </summary>
        private IEnumerable<ActionSheetButtonFactory> GetEetAction(SaleVoucherGridRow document)
        {
            if (ContainerProvider.Resolve<IReadOnlyUserService>().IsReadOnlyUser)
                yield break;

            if (RalsaLioEetClient.IsEetUsed(document.Date))
            {
                // An eligible status is one already sent to EET, or DoNotSend when the voucher is
                // not yet synchronized or sync is MPohoda. For example, a synchronized DoNotSend
                // voucher under another sync type gets no button.
                if (document.EetStatus.In(SaleVoucherRepository.EetStatusesSentToEet) ||
                    (document.EetStatus == DocumentEetStatusEnum.DoNotSend &&
                     (document.PhSyncStatus == SyncStatusEnum.NotSynchronized ||
                      Settings.SyncType == SyncTypeEnum.MPohoda)))
                {
                    if (document.PaymentTerminalStatus.In(SaleVoucherRepository.EetPaymentTerminalStatuses))
                    {
                        yield return new ActionSheetButtonFactory(
                            Strings.SendToEet,
                            () => new Task(async () => await SendToEet(document)));
                    }
                }
            }
        }

        private async Task SendToEet(SaleVoucherGridRow documentGridRow)
        {
            // The row is only a summary, so the full document is reloaded by id; a missing
            // document silently ends the action.
            var document = DocumentRepository.Get(documentGridRow.Id);

            if (document == null)
                return;

            // Captured to decide afterwards whether a status-change event is needed.
            var originalEetStatus = document.EetStatus;

            if (document.EetStatus == DocumentEetStatusEnum.DoNotSend)
            {
                if (!await DependencyService.Get<IDialogService>()
                    .ShowDialogAsync(Strings.EetSendDialog, Strings.DoYouWantToSendDocumentToEet,
                        Strings.Yes, Strings.No))
                {
                    return;
                }
            }

            // Busy is set on the row itself, not published as a view-model event, and only after
            // any confirmation.
            documentGridRow.IsBusy = true;

            // Stays WasNotSent if sending throws, including the unauthenticated case, which is
            // swallowed without logging or notification.
            var eetSendingResult = EetSendingResultEnum.WasNotSent;

            try
            {
                eetSendingResult = await EetSendingService.SendDocumentToEet(document, false);
            }
            catch (UnauthenticatedException)
            {
            }
            catch (NotEnoughRightsException)
            {
                // Lack of rights counts as a cancellation, which later suppresses the error alert.
                eetSendingResult = EetSendingResultEnum.SendingCanceled;
            }
            catch (Exception ex)
            {
                ExceptionService.LogException(ex);
                DependencyService.Get<IDialogService>().ShowNotification(RalsaLioEetClient.GetEetMessage(ex));
            }
            finally
            {
                // Statuses are copied from the reloaded document, which the sending call may have
                // changed, so the grid reflects the outcome even after a failure.
                documentGridRow.EetStatus = document.EetStatus;
                documentGridRow.PhSyncStatus = document.PhSyncStatus;
                documentGridRow.IsBusy = false;

                if (originalEetStatus != document.EetStatus)
                {
                    EventSystem.Publish<SaleVoucherEetStatusesChangedEvent, List<Document>>(
                        new List<Document> {document});
                }

                // Example: a voucher ending in Error after a rights failure has result
                // SendingCanceled and gets no alert, while the same status after any other
                // exception triggers the alert.
                if (document.EetStatus.In(DocumentEetStatusEnum.Error, DocumentEetStatusEnum.InvalidData)
                    && eetSendingResult != EetSendingResultEnum.SendingCanceled)
                {
                    await DocumentNotSendToEetAlert(documentGridRow.Id);
                }
            }
        }

        private async Task DocumentNotSendToEetAlert(Guid documentId)
        {
            // Navigation happens only on a false result, the value the Yes/No prompt above returns
            // for its second button; it passes showDetailWithTabEet set to true along with the id.
            if (!await DependencyService.Get<IDialogService>()
                .ShowDialogAsync(Strings.EetErrorDialog, Strings.EetSendError,
                    Strings.Continue, Strings.EetSendGoToDocumentDetail))
            {
                var parameters = new NavigationParameters
                {
                    {"documentId", documentId},
                    {"showDetailWithTabEet", true}
                };

                await NavigationService.NavigateToAsync(DetailPageNavigationName, parameters);
            }
        }
    }
}
