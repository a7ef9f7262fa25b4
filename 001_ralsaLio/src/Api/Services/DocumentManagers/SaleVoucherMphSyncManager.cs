/*
 * Specializes DocumentMphSyncManagerBase for the local Document and DocumentItem models paired
 * with SaleVoucherDto and SaleVoucherItemDto. It supplies the agenda type and the progress and
 * export texts, and adds one check. GetAndShowMphServerErrorFromMergedDocument decides whether
 * synchronization must stop for a merged document and shows the reason in a single error dialog.
 */
using ralsaLio.Api.Models.Documents.SaleVoucher;
using ralsaLio.Api.Services.ApiServices.Interfaces;
using ralsaLio.Constants.Xml;
using ralsaLio.Eet;
using ralsaLio.Models.Documents.SaleVoucher;
using ralsaLio.Providers;
using ralsaLio.Resources;
using ralsaLio.Services;
using Velsara.Common.Extensions;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ralsaLio.Api.Services.DocumentManagers
{
    public class SaleVoucherMphSyncManager : DocumentMphSyncManagerBase<Document, DocumentItem, SaleVoucherDto, SaleVoucherItemDto>
    {
        protected override AgendaType AgendaType => AgendaType.Document;

        protected override string ProgressMessage => Strings.SynchronizationOfSaleVouchers;

        protected override string ExportMessage => Strings.ExportSaleVouchers;

        /// <summary>
        /// Conditions are checked in the order deleted, read-only, EET already sent, so only the
        /// first match shows its dialog. For example, a deleted document that is also read-only
        /// shows only the deletion message. A null merged document stops the sync only when
        /// isNumerialSerieOnline is true; otherwise false is returned with no dialog.
        /// </summary>
        public async Task<bool> GetAndShowMphServerErrorFromMergedDocument(Document mergedDocument, bool isNumerialSerieOnline)
        {
            bool stopSynchronization = false;
            if (mergedDocument != null)
            {
                if (mergedDocument.IsDeleted)
                {
                    await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Error, Strings.DocumentWasDeleted, Strings.Ok);
                    stopSynchronization = true;
                }
                else if (mergedDocument.IsReadOnly)
                {
                    await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Error, Strings.DocumentSynchronizedWithPh, Strings.Ok);
                    stopSynchronization = true;
                }
                else if (mergedDocument.EetStatus.In(DocumentEetStatusEnum.Success, DocumentEetStatusEnum.SuccessWithWarning))
                {
                    // Both Success and SuccessWithWarning count as already sent.
                    await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Error, Strings.DocumentAlreadySent, Strings.Ok);
                    stopSynchronization = true;
                }
            }
            else if (isNumerialSerieOnline)
            {
                await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Error, Strings.CannotCheckServerVersion, Strings.Ok);
                stopSynchronization = true;
            }

            return stopSynchronization;
        }
    }
}
