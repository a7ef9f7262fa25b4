/*
 * Starts a local EET server on a free port and points the app at it through EET_SERVICE_URL. It
 * then switches EET on in the settings with a freshly made certificate and pays a one-coffee
 * receipt. One test checks the codes stored after a successful registration. The other breaks the
 * company's DIC and checks that the voucher is kept with the error and no FIK.
 */
using System;
using System.Collections.Generic;
using EetServer;
using ralsaLio.Eet;
using ralsaLio.Resources;
using ralsaLio.Tests.App;
using ralsaLio.Tests.Jobs.Documents;
using Velsara.Eet.Constants;
using Xunit;
using static ralsaLio.Tests.Jobs.CashBox.CashBoxFixture;
using static ralsaLio.Tests.App.CompanyUnitFixture;

namespace ralsaLio.Tests.Jobs.CashBox
{
    /// <summary>
    /// A sale voucher paid at the cash box with EET switched on in the settings: registered at the
    /// EET stand-in, or, when the message cannot be registered, stored unsent.
    /// </summary>
    public class SaleVoucherEetTests
    {
        [Fact]
        public void SaleIsRegisteredAndStoredWithItsFikAndSecurityCodes()
        {
            int port = FreePort();
            using (var data = CompanyUnitFixture.OpenedDemoCompany())
            using (var server = new EetStandInServer(port))
            {
                server.Start();
                string[] commands = Commands(DocumentsFixture.EnableEet(data.Path), ReceiptItems("Káva"), new[] { Pay, "tap " + Strings.Pay });
                List<string> screens = HostRun.Run(data.Path, EetAt(port), commands);

                // screens has one more entry than commands, so index commands.Length is the screen
                // after the last tap.
                Assert.Contains("(CashBoxPage)", screens[commands.Length]);
                string[] stored = Scalar<string>(data.Path, "select EetStatus || '|' || EetFiscalIdentificationCode || '|' || EetTaxPayerSignatureCode || '|' || EetTaxPayerSecurityCode || '|' || EetTotalPrice || '|' || DocumentNumber from Document").Split('|');
                Assert.Equal((int)DocumentEetStatusEnum.Success, int.Parse(stored[0]));
                Assert.Matches("^[0-9a-f-]{36}-ff$", stored[1]);
                // The signature code decodes to 256 bytes, the length of a signature made with the
                // 2048-bit key that EnableEet generates.
                Assert.Equal(256, Convert.FromBase64String(stored[2]).Length);
                // The security code is five groups of eight upper-case hex digits joined by
                // dashes.
                Assert.Matches("^[0-9A-F]{8}(-[0-9A-F]{8}){4}$", stored[3]);
                // The range takes the last two parts, the registered total 45.0 and the voucher
                // number PR1.
                Assert.Equal(new[] { "45.0", "PR1" }, stored[4..]);
            }
        }

        /// <summary>
        /// A malformed DIC in the company's data: the message fails the EET schema, the app shows
        /// its EET error and the voucher stays stored with the error, without a FIK.
        /// </summary>
        [Fact]
        public void MessageWithAMalformedDicIsRefusedAndTheVoucherStoredUnsent()
        {
            int port = FreePort();
            using (var data = CompanyUnitFixture.OpenedDemoCompany())
            using (var server = new EetStandInServer(port))
            {
                server.Start();
                // CZ123 makes the message fail the schema check, as the stored
                // RequestXmlValidationError code below shows.
                Execute(data.Path, "update Company set TaxIdentificationNumber = 'CZ123'");
                CompanyUnitFixture.StoreLicenceCheck(data.Path, DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1));

                string[] commands = Commands(DocumentsFixture.EnableEet(data.Path), ReceiptItems("Káva"), new[] { Pay, "tap " + Strings.Pay, "tap " + Strings.Continue });
                List<string> screens = HostRun.Run(data.Path, EetAt(port), commands);

                // The screen at commands.Length - 1 follows the Pay tap and shows the EET error
                // dialog. Continue then returns to the cash box.
                Assert.Contains("dialog: " + Strings.EetErrorDialog, screens[commands.Length - 1]);
                Assert.Contains("(CashBoxPage)", screens[commands.Length]);
                // ifnull turns the missing FIK into an empty string, so the expected text ends
                // with a separator.
                Assert.Equal($"PR1|{(int)DocumentEetStatusEnum.Error}|{(int)ErrorType.RequestXmlValidationError}|", Scalar<string>(data.Path, "select DocumentNumber || '|' || EetStatus || '|' || EetErrorCode || '|' || ifnull(EetFiscalIdentificationCode, '') from Document"));
            }
        }

        /// <summary>
        /// Builds the setting HostRun hands to the app, which sends EET messages to the local
        /// server on the loopback address.
        /// </summary>
        private static Dictionary<string, string> EetAt(int port)
        {
            return new Dictionary<string, string> { ["EET_SERVICE_URL"] = "http://127.0.0.1:" + port + "/" };
        }
    }
}
