/*
 * Holds accounting settings for a payment method and checks whether they apply to a given cash
 * box's centre and terminal.
 */
using ralsaLio.Converters;
using Velsara.Terminals.Enums;

namespace ralsaLio.Models.Helpers
{
    // Tady nemůže být dědičnost, replikace hlavičky
    public class PaymentMethodAccountingHelper
    {
        public System.Guid PaymentMethodId { get; set; }

        public System.Guid BankAccountId { get; set; }

        public int? Centre { get; set; }

        public string PaymentTerminal { get; set; }

        /// <summary>
        /// The terminal enum is turned into its string form with
        /// PaymentTerminalConverter.ConvertBack and compared with PaymentTerminal; a null Centre
        /// matches any cash box centre, otherwise the two centres must be equal.
        /// </summary>
        public bool GetIsAssociatedWithTerminal(int? cashBoxCentre, PaymentTerminalTypeEnum cashBoxTerminal)
        {
            var converter = new PaymentTerminalConverter();

            var paymentTerminal = converter.ConvertBack(cashBoxTerminal);

            if (this.PaymentTerminal == paymentTerminal && (!this.Centre.HasValue || this.Centre == cashBoxCentre))
            {
                return true;
            }

            return false;
        }
    }
}
