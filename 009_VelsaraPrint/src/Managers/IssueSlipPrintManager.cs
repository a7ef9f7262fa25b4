using System;
using System.Collections.Generic;
using System.Linq;
using Velsara.Common.Extensions;
using Velsara.Print.Models;
using Velsara.Print.Models.Documents;

namespace Velsara.Print.Managers
{
    /// <summary>
    /// Represents print manager for prints of type issue slip.
    /// </summary>
    public class IssueSlipPrintManager : DocumentPrintManager<PrintableIssueSlip>
    {
        #region Protected methods

        /// <summary>
        /// Returns document name.
        /// </summary>
        protected override string GetDocumentName(PrintableIssueSlip document)
        {
            // The resource key suggests the title includes a number label, and it is printed as
            // returned, with no document number appended here.
            return GetLocalizedString("IssueSlipNo");
        }

        /// <summary>
        /// Returns quantification vat info data for printing.
        /// </summary>
        protected override IEnumerable<byte> GetQuantificationVatInfoData()
        {
            var list = new List<byte>();
            // A missing resource falls back to an empty string before formatting. The two line
            // feeds leave a blank line after the note.
            list.AddRange(Printer.FormatLongString(GetLocalizedString("TheQuantificationOfVatIsForInformationOnly") ?? "", false));
            list.AddRange(Printer.LineFeed);
            list.AddRange(Printer.LineFeed);

            return list;
        }

        /// <summary>
        /// Returns symbols and form data in expanded version for printing.
        /// </summary>
        protected override IEnumerable<byte> GetSymbolsAndReceivedOrderInfoData(PrintableIssueSlip document)
        {
            // Unlike documents with liquidations, an issue slip prints no variable or constant
            // symbol, only the received order number and date.
            var list = new List<byte>();

            list.AddRange(Printer.LineFeed);

            // A null order number prints as empty, keeping the localized label visible.
            list.AddRange(
                Printer.FormatLongString(
                    String.Format(GetLocalizedString("ReceivedOrderNumber"), document.NumberOrder.EmptyIfNull()), false));
            list.AddRange(Printer.LineFeed);

            list.AddRange(
                Printer.FormatLongString(
                    String.Format(GetLocalizedString("ReceivedOrderDate"), ConvertDateTimeAsPrintableStringString(document.DateOrder)), false));
            list.AddRange(Printer.LineFeed);

            return list;
        }

        /// <summary>
        /// Returns logged user data for printing.
        /// </summary>
        protected override IEnumerable<byte> GetIssuedByUserExpandedData(PrintableIssueSlip document)
        {
            // The expanded issued-by section is suppressed for issue slips.
            return Enumerable.Empty<byte>();
        }

        #endregion
    }
}
