/*
 * Maps a numerical series document type to its localized display name from the Strings resources.
 */
using ralsaLio.Constants;
using ralsaLio.Resources;

namespace ralsaLio.Models.Extensions
{
    public static class NumericalSeriesDocumentTypeExtensions
    {
        public static string ConvertNumericalSeriesDocumentTypeToString(this NumericalSeriesDocumentType documentType)
        {
            switch (documentType)
            {
                case NumericalSeriesDocumentType.SaleVoucher:
                    return Strings.SaleVoucher;

                case NumericalSeriesDocumentType.Deposit:
                    return Strings.Deposit;

                case NumericalSeriesDocumentType.Withdrawal:
                    return Strings.Withdrawal;

                case NumericalSeriesDocumentType.IssueSlip:
                    return Strings.IssueSlip;

                // Any value outside the four handled types, including integers cast to the enum,
                // throws ArgumentException instead of returning a fallback text.
                default:
                    throw new System.ArgumentException("Unsupported numerical series document type");
            }
        }
    }
}
