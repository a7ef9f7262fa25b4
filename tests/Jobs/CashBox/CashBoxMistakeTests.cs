using System.Collections.Generic;
using ralsaLio.Resources;
using ralsaLio.Tests.App;
using Xunit;
using static ralsaLio.Tests.Jobs.CashBox.CashBoxFixture;
using static ralsaLio.Tests.App.CompanyUnitFixture;

namespace ralsaLio.Tests.Jobs.CashBox
{
    /// <summary>
    /// What the cash box refuses: paying an empty receipt, less cash than the total, and a
    /// quantity above the stock where the warehouse division allows no negative stock.
    /// </summary>
    public class CashBoxMistakeTests
    {
        [Fact]
        public void EmptyReceiptIsNotPaid()
        {
            using (var data = CompanyUnitFixture.OpenedDemoCompany())
            {
                List<string> screens = HostRun.Run(data.Path, OpenMainWarehouse, Pay);

                Assert.Contains("(CashBoxPage)", screens[2]);
                Assert.Equal(0, Scalar<int>(data.Path, "select count(*) from Document"));
            }
        }

        [Fact]
        public void CashBelowTheTotalIsNotAccepted()
        {
            using (var data = CompanyUnitFixture.OpenedDemoCompany())
            {
                List<string> screens = HostRun.Run(data.Path, Commands(ReceiptItems("Káva"), new[] { Pay, "type " + Strings.Accepted + " 40", "tap " + Strings.Pay }));

                Assert.Contains(Strings.Refunded + "\n-5,00", screens[4].Replace("\r", string.Empty));
                Assert.Contains("disabled: [" + Strings.Pay + "]", screens[5]);
                Assert.Equal(0, Scalar<int>(data.Path, "select count(*) from Document"));
            }
        }

        [Fact]
        public void QuantityAboveTheStockIsNotSavedWhereNegativeStockIsNotAllowed()
        {
            using (var data = CompanyUnitFixture.OpenedDemoCompany())
            {
                List<string> screens = HostRun.Run(data.Path, Commands(ReceiptItems("Káva"), new[]
                {
                    "tap CashBoxShowDocumentItemsButton", "pick CashBoxDocumentItems 1", "tap " + Strings.Edit,
                    "type DocumentItemEditQuantityEntry 60", "tap " + Strings.Save
                }));

                Assert.Contains(Strings.NotEnoughStockItemQuantity, screens[6]);
                Assert.Contains("\"-10,00\"", screens[6]);
                Assert.Contains("disabled: [" + Strings.Save + "]", screens[7]);
                Assert.Equal(0, Scalar<int>(data.Path, "select AllowNegativeStockQuantity from WarehouseDivision where Code = 'HLAVNI'"));
            }
        }
    }
}
