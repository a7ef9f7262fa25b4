/*
 * Document type codes: SaleVoucher 106, IssueSlip 108, then Deposit 109 and Withdrawal 110 by
 * continuation.
 */
namespace ralsaLio.Constants
{
    public enum NumericalSeriesDocumentType
    {
        SaleVoucher = 106,
        IssueSlip = 108,
        Deposit,
        Withdrawal,
    }
}
