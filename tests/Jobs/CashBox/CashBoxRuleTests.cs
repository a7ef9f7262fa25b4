using System.Collections.Generic;
using System.Linq;
using ralsaLio.Resources;
using ralsaLio.Tests.App;
using Xunit;
using static ralsaLio.Tests.Jobs.CashBox.CashBoxFixture;
using static ralsaLio.Tests.App.CompanyUnitFixture;

namespace ralsaLio.Tests.Jobs.CashBox
{
    /// <summary>
    /// The rules a sale voucher rests on: its VAT recap and the rounding of a cash payment
    /// (Velsara.Calculations through the document calculation service), and its number from the
    /// numerical series.
    /// </summary>
    public class CashBoxRuleTests
    {
        [Fact]
        public void TwoVatRatesAndADiscountAreRecappedAndTheCashTotalRounded()
        {
            using (var data = CompanyUnitFixture.OpenedDemoCompany())
            {
                List<string> screens = HostRun.Run(data.Path, Commands(ReceiptItems("Káva", "Rohlík"), new[]
                {
                    "tap CashBoxShowDocumentItemsButton", "pick CashBoxDocumentItems 1", "tap " + Strings.Edit,
                    "pick VatPicker " + Strings.NameForLowVatRateItem, "type DiscountPercentageEntry 10", "tap " + Strings.Save,
                    Pay, "tap " + Strings.Pay
                }));

                // 45 less 10 % is 40,50 at the reduced rate, 3 at the basic rate: 43,50, paid in cash as 44.
                Assert.Contains("40,50 Kč", screens[9]);
                Assert.Contains("44,00 Kč", screens[9]);
                Assert.Equal("35.22|5.28|2.48|0.52|44.0|0.5", Scalar<string>(data.Path, "select PriceLow || '|' || PriceLowVat || '|' || PriceHigh || '|' || PriceHighVat || '|' || TotalPrice || '|' || RoundingAmount from Document"));
            }
        }

        [Fact]
        public void VoucherTakesTheNextNumberOfItsSeries()
        {
            using (var data = CompanyUnitFixture.OpenedDemoCompany())
            {
                Execute(data.Path, "update NumericalSeries set NextNumber = 41 where Prefix = 'PR'");

                HostRun.Run(data.Path, Commands(ReceiptItems("Rohlík"), new[] { Pay, "tap " + Strings.Pay }, ReceiptItems("Čaj").Skip(1), new[] { Pay, "tap " + Strings.Pay }));

                Assert.Equal("PR41 3.0;PR42 35.0", Scalar<string>(data.Path, "select group_concat(DocumentNumber || ' ' || TotalPrice, ';') from (select * from Document order by DocumentNumber)"));
                Assert.Equal(43, Scalar<int>(data.Path, "select NextNumber from NumericalSeries where Prefix = 'PR'"));
            }
        }
    }
}
