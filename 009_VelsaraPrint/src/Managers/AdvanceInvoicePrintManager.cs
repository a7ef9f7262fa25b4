/*
 * Supplies the advance invoice specifics to the liquidations print manager: the localized document
 * title and an extra recapitulation text.
 */
using Velsara.Print.Models.Documents;
using System.Collections.Generic;

namespace Velsara.Print.Managers
{
    /// <summary>
    /// Manager class for printing a business document - advance invoice
    /// </summary>
    public class AdvanceInvoicePrintManager : DocumentWithLiquidationsPrintManager<PrintableAdvanceInvoice>
    {
        protected override string GetDocumentName(PrintableAdvanceInvoice document)
        {
            return GetLocalizedString("AdvanceInvoice");
        }

        /// <summary>
        /// Returns the localized recapitulation info text passed through FormatLongString and
        /// followed by two line feeds, which leaves one blank line after it.
        /// </summary>
        protected override IEnumerable<byte> GetRecapitulationAdditionalInfoText()
        {
            var lineData = new List<byte>();

            lineData.AddRange(Printer.FormatLongString(GetLocalizedString("AdvanceInvoiceRecapitulationInfoText"), false));
            lineData.AddRange(Printer.LineFeed);
            lineData.AddRange(Printer.LineFeed);
            return lineData;
        }
    }
}
