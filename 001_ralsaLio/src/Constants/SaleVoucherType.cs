/*
 * Sale voucher kinds numbered from 1: SaleVoucher 1, Deposit 2 and Withdrawal 3.
 */
namespace ralsaLio.Constants
{
    public enum SaleVoucherType
    {
        SaleVoucher = 1,
        Deposit,
        Withdrawal,
    }
}
