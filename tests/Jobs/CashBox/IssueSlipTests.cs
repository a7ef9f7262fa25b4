/*
 * Fills a receipt with Káva and Rohlík and switches the payment page to an issue slip. It then
 * chooses card payment and saves. The test checks that the slip went to its own tables and number
 * series, and that the stock dropped.
 */
using System.Collections.Generic;
using ralsaLio.Resources;
using ralsaLio.Tests.App;
using Xunit;
using static ralsaLio.Tests.Jobs.CashBox.CashBoxFixture;
using static ralsaLio.Tests.App.CompanyUnitFixture;

namespace ralsaLio.Tests.Jobs.CashBox
{
    /// <summary>
    /// The receipt turned from a sale voucher into an issue slip on the payment page
    /// (IDocumentConversionFactory), stored from IssueSlipCashBoxPaymentPage.
    /// </summary>
    public class IssueSlipTests
    {
        [Fact]
        public void ReceiptChangedToAnIssueSlipIsNumberedAndLowersTheStock()
        {
            using (var data = CompanyUnitFixture.OpenedDemoCompany())
            {
                List<string> screens = HostRun.Run(data.Path, Commands(ReceiptItems("Káva", "Rohlík"), new[] { Pay, "tap " + Strings.Change, "pick " + Strings.PaymentMethod + " Platební kartou", "tap " + Strings.Save }));

                // Tapping Change replaces the sale voucher payment page with the issue slip page.
                Assert.Contains("(IssueSlipCashBoxPaymentPage)", screens[5]);
                Assert.Contains("(CashBoxPage)", screens[7]);
                Assert.Equal("VY1|48.0|Platební kartou", Scalar<string>(data.Path, "select DocumentNumber || '|' || TotalPrice || '|' || PaymentMethod.Name from IssueSlip join PaymentMethod on PaymentMethod.Id = IssueSlip.PaymentMethodId"));
                Assert.Equal("Káva 1.0;Rohlík 1.0", Scalar<string>(data.Path, "select group_concat(Text || ' ' || Quantity, ';') from (select * from IssueSlipItem order by Text)"));
                // Each piece given out lowers its stock by one, so Káva goes from 50 to 49 and
                // Rohlík to 99. Čaj is not on the slip and keeps 40.
                Assert.Equal("Káva 49.0;Rohlík 99.0;Čaj 40.0", Scalar<string>(data.Path, "select group_concat(Name || ' ' || Quantity, ';') from (select * from StockItem order by Name)"));
                // No sale voucher is stored, because the slip exists only in IssueSlip.
                Assert.Equal(0, Scalar<int>(data.Path, "select count(*) from Document"));
                // Issuing VY1 moves the VY series on to 2.
                Assert.Equal(2, Scalar<int>(data.Path, "select NextNumber from NumericalSeries where Prefix = 'VY'"));
            }
        }
    }
}
