/*
 * Runs TerminalService against a fresh TerminalStandIn in each test, which the using declaration
 * disposes at the end. A connection test covers each protocol. A UDP payment is checked for its
 * approval code and variable symbol, then reversed twice. An HTTP payment's variable symbol is
 * compared with the digits of its document number.
 */
using System;
using System.Threading.Tasks;
using Velsara.Terminals;
using Velsara.Terminals.Models.TerminalData;
using Xunit;

namespace ralsaLio.Tests.Terminals
{
    /// <summary>
    /// Card payments through TerminalService against the terminal stand-in, one protocol family at a
    /// time (the UDP one uses a network namespace named after this process, so these run in one
    /// collection, one after another).
    /// </summary>
    public class TerminalServiceTests
    {
        /// <summary>
        /// Every payment gets the same document number, so the HTTP test's expected symbol depends
        /// on this literal.
        /// </summary>
        private static PaymentTerminalData Payment(decimal amount) =>
            new PaymentTerminalData { TotalAmount = amount, DocumentNumber = "PR-2024/017" };

        [Theory]
        [InlineData("udp")]
        [InlineData("tcp")]
        [InlineData("http")]
        public async Task ConnectionTestIsAnswered(string mode)
        {
            using var standIn = new TerminalStandIn(mode);

            var result = await new TerminalService(standIn.Settings).TestConnection();

            Assert.True(result.Success);
        }

        [Fact]
        public async Task UdpPaymentIsApprovedAndReversed()
        {
            using var standIn = new TerminalStandIn("udp");
            var service = new TerminalService(standIn.Settings);

            var payment = await service.ProcessPayment(Payment(250.40m));

            Assert.True(payment.Success);
            Assert.Equal(6, payment.ApprovalCode.Length);
            // Expected symbol is today as yyyyMMdd, then "42", then the account number from index
            // 12 on; a 16-digit number contributes its last four digits.
            Assert.Equal(DateTime.Today.ToString("yyyyMMdd") + TerminalStandIn.ErcIdentification + payment.PrimaryAccountNumber.Substring(12), payment.VariableSymbol);

            var reversal = await service.ProcessReversal(new ReversalTerminalData { ApprovalCode = payment.ApprovalCode });
            Assert.True(reversal.Success);

            // Reusing the approval code checks that a reversal already done is refused.
            var secondReversal = await service.ProcessReversal(new ReversalTerminalData { ApprovalCode = payment.ApprovalCode });
            Assert.False(secondReversal.Success);
        }

        [Fact]
        public async Task HttpPaymentIsApprovedWithTheDocumentNumberAsVariableSymbol()
        {
            using var standIn = new TerminalStandIn("http");

            var payment = await new TerminalService(standIn.Settings).ProcessPayment(Payment(99.90m));

            Assert.True(payment.Success);
            // "2024017" is the digits of "PR-2024/017" in order, with the letters, hyphen and
            // slash left out.
            Assert.Equal("2024017", payment.VariableSymbol);
        }
    }
}
