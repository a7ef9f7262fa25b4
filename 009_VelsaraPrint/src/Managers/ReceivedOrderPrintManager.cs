using System.Collections.Generic;
using System.Linq;
using System.Text;
using Velsara.Common.Extensions;
using Velsara.Print.Models;
using Velsara.Print.Models.Documents;

namespace Velsara.Print.Managers
{
    /// <summary>
    /// Represents print manager for prints of type Received order.
    /// </summary>
    public class ReceivedOrderPrintManager : DocumentPrintManager<PrintableReceivedOrder>
    {
        #region Protected methods

        /// <summary>
        /// Returns document name.
        /// </summary>
        protected override string GetDocumentName(PrintableReceivedOrder document)
        {
            return GetLocalizedString("ConfirmationOfReceivedOrder");
        }

        /// <summary>
        /// Returns date received order document was created.
        /// </summary>
        protected override IEnumerable<byte> GetDateData(PrintableReceivedOrder document)
        {
            // The plain creation date is suppressed; this document shows the registration date
            // instead.
            return Enumerable.Empty<byte>();
        }

        /// <summary>
        /// Return date received order document was registered.
        /// </summary>
        protected override IEnumerable<byte> GetDateRegistrationData(PrintableReceivedOrder document)
        {
            var list = new List<byte>();

            // Prints the registration date on one line, with the label and the date separated by
            // one space.
            list.AddRange(Printer.GetBytes(GetLocalizedString("DateOfRegistration") + Printer.BlankSpace(1, ' ') + ConvertDateTimeAsPrintableStringString(document.DateRegistration)));
            list.AddRange(Printer.LineFeed);

            return list;
        }

        /// <summary>
        /// Returns false. Received order can not be printed in this version.
        /// </summary>
        protected override bool IsCompanyIsNotVatPayerPrintAllowed()
        {
            // Returning false blocks the non-VAT-payer print version for received orders.
            return false;
        }

        /// <summary>
        /// Returns recapitulation data for printing.
        /// </summary>
        protected override IEnumerable<byte> GetRecapitulationData(PrintableReceivedOrder document)
        {
            // Received orders print no recapitulation section.
            return Enumerable.Empty<byte>();
        }

        /// <summary>
        /// Returns accepted document number for printing.
        /// </summary>
        protected override IEnumerable<byte> GetNumberOrder(PrintableReceivedOrder document)
        {
            var list = new List<byte>();

            // The accepted document number is printed here in place of an order number, joined to
            // its label by a single space.
            list.AddRange(Printer.GetBytes(GetLocalizedString("AcceptedDocumentNo") + " " + document.Document));
            list.AddRange(Printer.LineFeed);


            return list;
        }

        /// <summary>
        /// Returns payment method in shorter version for printing.
        /// </summary>
        protected override IEnumerable<byte> GetPaymentMethodShortVersionData(PrintableReceivedOrder document)
        {
            // Uses the single-line short payment method, the same as documents with liquidations.
            return GetPaymentMethodShortVersionDataLine(document);
        }

        /// <summary>
        /// Returns logged user data for printing.
        /// </summary>
        protected override IEnumerable<byte> GetIssuedByUserExpandedData(PrintableReceivedOrder document)
        {
            // The expanded issued-by section is suppressed for received orders, as for issue
            // slips.
            return Enumerable.Empty<byte>();
        }

        #endregion
    }
}
