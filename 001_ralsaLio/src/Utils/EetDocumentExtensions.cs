/*
 * Handles a document's EET state: tests for the two error statuses, and records an error or
 * invalid-data status together with its code and message.
 */
using ralsaLio.Eet;
using ralsaLio.Models;
using ralsaLio.Models.Documents.SaleVoucher;
using Velsara.Common.Extensions;
using Velsara.Eet.Constants;

namespace ralsaLio.Utils
{
    public static class EetDocumentExtensions
    {
        public static bool IsEetError(this Document document)
        {
            // Error and InvalidData both count as errors. Any other status returns false.
            return document.EetStatus.In(DocumentEetStatusEnum.Error, DocumentEetStatusEnum.InvalidData);
        }

        public static void SetError(this Document document, ErrorType errorCode, string errorMessage)
        {
            SetStatusWithErrorCode(document, DocumentEetStatusEnum.Error, errorCode, errorMessage);
        }

        public static void SetInvalidData(this Document document, ErrorType errorCode, string errorMessage)
        {
            SetStatusWithErrorCode(document, DocumentEetStatusEnum.InvalidData, errorCode, errorMessage);
        }

        private static void SetStatusWithErrorCode(this Document document, DocumentEetStatusEnum statusCode,
            ErrorType errorCode, string errorMessage)
        {
            document.EetStatus = statusCode;
            // Stored as the enum's integer value.
            document.EetErrorCode = (int) errorCode;
            // Replaces any earlier response details with a single entry built from the same code
            // and message.
            document.EetResponseDetails = new EetResponseDetails(new EetResponseDetail((int) errorCode, errorMessage));
        }
    }
}
