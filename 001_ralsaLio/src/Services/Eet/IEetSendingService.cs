/*
 * Sends a sale voucher document to EET and returns a result enum; silentMode defaults to false.
 */
using ralsaLio.Eet;
using ralsaLio.Models.Documents.SaleVoucher;
using System.Threading.Tasks;

namespace ralsaLio.Services.Eet
{
    public interface IEetSendingService
    {
        Task<EetSendingResultEnum> SendDocumentToEet(Document document, bool silentMode = false);
    }
}
