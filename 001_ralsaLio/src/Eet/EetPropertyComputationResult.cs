/*
 * Holds the result of computing EET properties: the document and the signature code data when it
 * succeeds. Error builds a failed result with IsOk false and an optional message.
 */
using ralsaLio.Models.Documents.SaleVoucher;
using Velsara.Common.Util;
using Velsara.Eet.Models;

namespace ralsaLio.Eet
{
    public class EetPropertyComputationResult : CommonOperationResult
    {
        public static EetPropertyComputationResult Error(string message = null)
        {
            return new EetPropertyComputationResult
            {
                IsOk = false,
                Message = message,
            };
        }

        public Document Document { get; set; }
        public TaxPayerSignatureCodeItemStringData TaxPayerSignatureCodeItemStringData { get; set; }
    }
}
