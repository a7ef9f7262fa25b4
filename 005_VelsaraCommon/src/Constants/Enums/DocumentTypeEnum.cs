namespace Velsara.Common.Constants.Enums
{
    /// <summary>
    /// Type of a document in reports and printed sets. The values are computed by the document
    /// queries, not stored.
    /// </summary>
    public enum DocumentTypeEnum
    {
        IssuedInvoice = 1,

        receivedReturnsInvoice = 2,

        AccountSalesPrepayment = 3,

        AccountPurchasePrepayment = 4,

        Adjustment = 5,

        IssueSlip = 6,

        Deposit = 7,

        Withdrawal = 8,

        BillOfDelivery = 9,

        /// <summary>
        /// Short codes the documents report and invoice reports use for the same types: FV issued
        /// invoice, Vse sale voucher, Pki issue slip, Pove cash deposit, Dpob cash withdrawal.
        /// </summary>
        FV = IssuedInvoice,

        Vse = IssuedInvoice,

        Pki = IssueSlip,

        Pove = Deposit,

        Dpob = Withdrawal,
    }
}
