/*
 * Allows deposits and withdrawals and points the unit's printer at a local print server. It then
 * records a 500 withdrawal from the cash box and checks the stored voucher, its payment row and
 * the printed job.
 */
using System.Collections.Generic;
using System.IO;
using ralsaLio.Resources;
using ralsaLio.Tests.App;
using Xunit;
using static ralsaLio.Tests.Jobs.CashBox.CashBoxFixture;
using static ralsaLio.Tests.App.CompanyUnitFixture;

namespace ralsaLio.Tests.Jobs.CashBox
{
    /// <summary>
    /// DepositOrWithdrawalCashBoxPaymentPage from the empty cash box: stored as a deposit or
    /// withdrawal voucher of its own series and printed at the network printer.
    /// </summary>
    public class DepositOrWithdrawalTests
    {
        [Fact]
        public void WithdrawalIsStoredAndPrinted()
        {
            using (var data = CompanyUnitFixture.OpenedDemoCompany())
            using (var printer = new PrinterStandIn(Path.Combine(data.Path, "printed")))
            {
                AllowDepositsAndWithdrawals(data.Path);
                UseNetworkPrinter(data.Path, printer.Port);

                List<string> screens = HostRun.Run(data.Path, "tap " + Strings.DepositsAndWithdrawalsTitle, "tap " + Strings.Withdrawal,
                    "type " + Strings.Accepted + " 500", "tap " + Strings.Save);

                Assert.Contains("(DepositOrWithdrawalCashBoxPaymentPage)", screens[1]);
                // Withdrawals are stored with SaleVoucherType 3. The first one gets VB1, and its
                // total equals the 500 typed.
                Assert.Equal("VB1|500.0", Scalar<string>(data.Path, "select DocumentNumber || '|' || TotalPrice from Document where SaleVoucherType = 3"));
                // The payment row has PaymentType 1, the same type a cash sale stores, with the
                // whole 500 accepted.
                Assert.Equal("1|500.0", Scalar<string>(data.Path, "select PaymentType || '|' || AcceptedAmount from DocumentPayment"));
                // The first printed job carries the voucher number.
                Assert.Contains("VB1", printer.Jobs(1)[0]);
            }
        }
    }
}
