/*
 * Drives the app through scripted taps with HostRun on an opened demo company, then reads the
 * returned screens and the company database. The tests check that a parked receipt can be taken
 * back, paid and numbered, or else deleted together with its items. Each test works in its own
 * data folder, which is disposed at the end of its using block.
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
    /// A receipt parked from the cash box (CashBoxCreateDelayedDocumentToolbarItem), found in
    /// DelayedDocumentsListPage with its header, then finished at the cash box or deleted.
    /// </summary>
    public class DelayedDocumentTests
    {
        /// <summary>
        /// Parks the current receipt under the account name Stůl 5. Both tests share these steps,
        /// and the second one finds the parked row by that account.
        /// </summary>
        private static readonly string[] Park = { "tap CashBoxCreateDelayedDocumentToolbarItem", "type AccountText Stůl 5", "tap DelayButton" };

        [Fact]
        public void ParkedReceiptIsTakenBackToTheCashBoxAndPaid()
        {
            using (var data = CompanyUnitFixture.OpenedDemoCompany())
            {
                List<string> screens = HostRun.Run(data.Path, Commands(ReceiptItems("Káva", "Rohlík"), Park, new[]
                {
                    "tap " + Strings.DelayedDocuments, "pick #1 1", "tap " + Strings.Detail, "back",
                    "pick #1 1", "tap " + Strings.Finish, Pay, "tap " + Strings.Pay
                }));

                // Paying the parked receipt removes it from DelayedDocument, so no parked row is
                // left.
                Assert.Equal(0, Scalar<int>(data.Path, "select count(*) from DelayedDocument"));
                Assert.Contains("(DelayedDocumentDetailHeaderPage)", screens[9]);
                Assert.Contains("\"Stůl 5\"", screens[9]);
                Assert.Contains(Strings.Subtotal, screens[12]);
                // Káva at 45.0 plus Rohlík at 3.0 gives 48.0, stored under PR1, the first number
                // of the receipt series.
                Assert.Equal("PR1|48.0", Scalar<string>(data.Path, "select DocumentNumber || '|' || TotalPrice from Document"));
            }
        }

        [Fact]
        public void ParkedReceiptIsDeleted()
        {
            using (var data = CompanyUnitFixture.OpenedDemoCompany())
            {
                HostRun.Run(data.Path, Commands(ReceiptItems("Káva"), Park));
                Assert.Equal("Stůl 5|45.0", Scalar<string>(data.Path, "select Account || '|' || TotalPrice from DelayedDocument"));

                // This second run works on the same data folder, so the receipt it deletes is the
                // one the first run left in the database.
                HostRun.Run(data.Path, "tap " + Strings.DelayedDocuments, "pick #1 1", "tap " + Strings.Delete, "tap " + Strings.Ok);

                Assert.Equal(0, Scalar<int>(data.Path, "select count(*) from DelayedDocument"));
                // The delete also removes the parked receipt's item rows.
                Assert.Equal(0, Scalar<int>(data.Path, "select count(*) from DelayedDocumentItem"));
            }
        }
    }
}
