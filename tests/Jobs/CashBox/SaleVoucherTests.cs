/*
 * Each test scripts a cash-box sale with HostRun on a fresh demo company and checks the screens
 * and rows it leaves behind. The cases are an edited line paid in cash, a partner's price level, a
 * split cash and card payment, and card refusals at a TCP terminal and at a Nexo terminal over
 * HTTP. The last case is a deleted line that stays deleted across a second run. Terminal tests
 * start the local terminal server on a free port before pointing the unit at it.
 */
using System.Collections.Generic;
using ralsaLio.Resources;
using ralsaLio.Tests.App;
using TerminalServer;
using Velsara.Terminals.Enums;
using Xunit;
using static ralsaLio.Tests.Jobs.CashBox.CashBoxFixture;
using static ralsaLio.Tests.App.CompanyUnitFixture;

namespace ralsaLio.Tests.Jobs.CashBox
{
    /// <summary>
    /// CashBoxPage to SaleVoucherCashBoxPaymentPage: a receipt filled from the tiles, paid in cash
    /// or by card at the terminal stand-in, stored as a numbered sale voucher.
    /// </summary>
    public class SaleVoucherTests
    {
        [Fact]
        public void CashSaleWithAnEditedLineIsStoredWithItsPaymentAndVatRecap()
        {
            using (var data = CompanyUnitFixture.OpenedDemoCompany())
            {
                List<string> screens = HostRun.Run(data.Path, Commands(ReceiptItems("Káva", "Káva", "Rohlík"), new[]
                {
                    "tap CashBoxShowDocumentItemsButton", "pick CashBoxDocumentItems 2", "tap " + Strings.Edit,
                    "type DocumentItemEditQuantityEntry 3", "type UnitPriceEntry 40", "tap " + Strings.Save,
                    Pay, "type " + Strings.Accepted + " 200", "tap " + Strings.Pay
                }));

                Assert.Contains("3. [Rohlík", screens[10]);
                // The total of 168,00 Kč is 45 + 3 × 40 + 3.
                Assert.Contains("168,00 Kč", screens[10]);
                Assert.Contains("picker #1: Hotově", screens[11]);
                // 200 accepted minus 168 leaves 32,00 to give back. Carriage returns are removed,
                // so the label and the amount compare across a plain line break.
                Assert.Contains(Strings.Refunded + "\n32,00", screens[12].Replace("\r", string.Empty));
                Assert.Contains("(CashBoxPage)", screens[13]);
                // The 168 total splits into 138.84 base and 29.16 VAT, since 168 / 1.21 = 138.84
                // after rounding.
                Assert.Equal("PR1|168.0|138.84|29.16", Scalar<string>(data.Path, "select DocumentNumber || '|' || TotalPrice || '|' || PriceHigh || '|' || PriceHighVat from Document"));
                Assert.Equal("Káva 1.0 45.0;Káva 3.0 40.0;Rohlík 1.0 3.0", Scalar<string>(data.Path, "select group_concat(Text || ' ' || Quantity || ' ' || UnitPrice, ';') from (select * from DocumentItem order by Text, Quantity)"));
                Assert.Equal("1|200.0", Scalar<string>(data.Path, "select PaymentType || '|' || AcceptedAmount from DocumentPayment"));
                // Four pieces of Káva were sold (1 + 3), which takes the stock from 50 to 46.
                Assert.Equal(46.0, Scalar<double>(data.Path, "select Quantity from StockItem where Code = 'KAVA'"));
            }
        }

        [Fact]
        public void PartnersSellingPriceLevelPricesTheVoucher()
        {
            using (var data = CompanyUnitFixture.OpenedDemoCompany())
            {
                // Inserts two price levels, A and VIP. Only VIP gets a price row for KAVA, at 40.
                Execute(data.Path, "insert into SellingPrice (PhId, Code, Name, Type, ValidityType, IsVatIncluded, IsDeleted, Id) values (1, 'A', 'Základní', 0, 0, 1, 0, 'd0000000-0000-0000-0000-000000000001'), (2, 'VIP', 'Stálí zákazníci', 1, 0, 1, 0, 'd0000000-0000-0000-0000-000000000002')");
                Execute(data.Path, "insert into StockItemSellingPrice (StockItemId, Name, Amount, SellingPriceId, Id) select Id, 'VIP', 40, 'd0000000-0000-0000-0000-000000000002', 'e0000000-0000-0000-0000-000000000001' from StockItem where Code = 'KAVA'");
                // The partner's SellingPriceType holds the level code VIP, which ties the partner
                // to that level.
                Execute(data.Path, "insert into BusinessPartner (PhId, CompanyName, CompanyNameNormalized, CompanyNameOrNameNormalized, City, SellingPriceType, IsDeleted, MphSyncStatus, Id) values (5, 'Kavárna Na rohu s.r.o.', 'kavarna na rohu s.r.o.', 'kavarna na rohu s.r.o.', 'Brno', 'VIP', 0, 0, 'f0000000-0000-0000-0000-000000000001')");

                List<string> screens = HostRun.Run(data.Path, Commands(new[] { "tap " + Strings.BusinessPartner, "pick #1 1" }, ReceiptItems("Káva"), new[] { Pay, "tap " + Strings.Pay }));

                // After the partner is picked, the next screen shows the notice that the selling
                // price was changed.
                Assert.Contains(Strings.SellingPriceWasChanged, screens[2]);
                Assert.Contains("Káva | 50,0000 ks | 40,00 Kč", screens[3]);
                // The voucher stores the partner's name and the VIP price of 40 instead of Káva's
                // usual 45.
                Assert.Equal("Kavárna Na rohu s.r.o.|40.0", Scalar<string>(data.Path, "select CompanyName || '|' || TotalPrice from Document where BusinessPartnerId = 'f0000000-0000-0000-0000-000000000001'"));
            }
        }

        [Fact]
        public void CashAndCardPaymentsAreStoredAndTheCardGoesThroughTheTerminal()
        {
            int port = FreePort();
            using (var data = CompanyUnitFixture.OpenedDemoCompany())
            using (var terminal = new TerminalStandInServer("tcp", "127.0.0.1", port, null))
            {
                terminal.Start();
                UseTcpTerminal(data.Path, port);

                // Cash of 50 is entered first, then + adds a second payment row for the card. Káva
                // 45 + Čaj 35 = 80, so the card covers the remaining 30.
                HostRun.Run(data.Path, Commands(ReceiptItems("Káva", "Čaj"), new[]
                {
                    Pay, "pick #1 Hotově", "type " + Strings.Accepted + " 50", "tap +", "pick #1 Platební kartou", "tap " + Strings.Pay
                }));

                Assert.Equal("PR1|80.0", Scalar<string>(data.Path, "select DocumentNumber || '|' || TotalPrice from Document"));
                // Sorted by type, cash (1) has terminal status 0, and card (3) has status 1 and a
                // variable symbol.
                Assert.Equal("1 50.0 0;3 30.0 1", Scalar<string>(data.Path, "select group_concat(PaymentType || ' ' || AcceptedAmount || ' ' || PaymentTerminalStatus, ';') from (select * from DocumentPayment order by PaymentType)"));
                Assert.NotEmpty(Scalar<string>(data.Path, "select VariableSymbol from DocumentPayment where PaymentType = 3"));
            }
        }

        [Fact]
        public void RefusedCardPaymentLeavesTheVoucherUnpaid()
        {
            int port = FreePort();
            using (var data = CompanyUnitFixture.OpenedDemoCompany())
            using (var terminal = new TerminalStandInServer("tcp", "127.0.0.1", port, 35m))
            {
                terminal.Start();
                UseTcpTerminal(data.Path, port);

                List<string> screens = HostRun.Run(data.Path, Commands(ReceiptItems("Čaj"), new[] { Pay, "pick #1 Platební kartou", "tap " + Strings.Pay }));

                // After the refusal the app stays on the payment page with an error dialog.
                Assert.Contains("(SaleVoucherCashBoxPaymentPage)", screens[5]);
                Assert.Contains("dialog: " + Strings.Error, screens[5]);
                // The card row keeps status 2 and no variable symbol. The trailing space comes
                // from the empty ifnull.
                Assert.Equal("3 35.0 2 ", Scalar<string>(data.Path, "select PaymentType || ' ' || AcceptedAmount || ' ' || PaymentTerminalStatus || ' ' || ifnull(VariableSymbol, '') from DocumentPayment"));
            }
        }

        /// <summary>
        /// The Nexo terminal built into the device (HTTP) refuses the card; the payment is then
        /// finished by hand, with the variable symbol a Nexo terminal makes from the voucher's number.
        /// </summary>
        [Fact]
        public void CardRefusedAtTheNexoTerminalIsFinishedByHandWithTheVouchersNumberAsSymbol()
        {
            int port = FreePort();
            using (var data = CompanyUnitFixture.OpenedDemoCompany())
            using (var terminal = new TerminalStandInServer("http", "127.0.0.1", port, 45m))
            {
                terminal.Start();
                UseTerminal(data.Path, PaymentTerminalTypeEnum.SunmiNexo, port);

                // Ok closes the refusal error and No answers the next dialog. FinishManually then
                // lets the card payment be completed by hand before Pay.
                List<string> screens = HostRun.Run(data.Path, Commands(ReceiptItems("Káva"), new[]
                {
                    Pay, "pick #1 Platební kartou", "tap " + Strings.Pay, "tap " + Strings.Ok, "tap " + Strings.No, "tap " + Strings.FinishManually, "tap " + Strings.Pay
                }));

                Assert.Contains("dialog: " + Strings.Error, screens[5]);
                Assert.Contains("(CashBoxPage)", screens[9]);
                // SuccessByUser marks the payment finished by hand. The variable symbol 1 is the
                // number of PR1, and BankAccountPhIds holds KB.
                Assert.Equal($"PR1|3 45.0 {(int)PaymentTerminalStatusEnum.SuccessByUser} 1 KB", Scalar<string>(data.Path, "select DocumentNumber || '|' || PaymentType || ' ' || AcceptedAmount || ' ' || PaymentTerminalStatus || ' ' || VariableSymbol || ' ' || BankAccountPhIds from Document join DocumentPayment on DocumentPayment.DocumentId = Document.Id"));
            }
        }

        [Fact]
        public void LineDeletedFromTheReceiptStaysDeletedAfterARestart()
        {
            using (var data = CompanyUnitFixture.OpenedDemoCompany())
            {
                HostRun.Run(data.Path, Commands(ReceiptItems("Káva", "Rohlík"), new[]
                {
                    "tap CashBoxShowDocumentItemsButton", "pick CashBoxDocumentItems 1", "tap " + Strings.Delete, "tap " + Strings.Ok
                }));
                // Paying runs as a separate HostRun, so it pays the receipt that was kept across
                // the restart.
                HostRun.Run(data.Path, Pay, "tap " + Strings.Pay);

                Assert.Equal("Rohlík", Scalar<string>(data.Path, "select group_concat(Text, ';') from DocumentItem"));
            }
        }
    }
}
