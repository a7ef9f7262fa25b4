/*
 * Prints invoices with the liquidation document layout, switching between a plain invoice and a
 * tax document according to IsVatPayerPrintVersion. That check picks the title and decides whether
 * the tax date line appears. The notice section prints the company's invoice warning.
 */
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Text;
using Velsara.Common.Extensions;
using Velsara.Print.Models;
using Velsara.Print.Models.Documents;

namespace Velsara.Print.Managers
{
    /// <summary>
    /// Represents print manager for prints of type invoice.
    /// </summary>
    public class InvoicePrintManager : DocumentWithLiquidationsPrintManager<PrintableInvoice>
    {
        #region Protected methods

        /// <summary>
        /// Returns name of the document.
        /// </summary>
        protected override string GetDocumentName(PrintableInvoice document)
        {
            // The VAT payer version is titled as a tax document; every other version is titled as
            // a plain invoice.
            if (IsVatPayerPrintVersion(document))
            {
                return GetLocalizedString("InvoiceTaxDocument");
            }
            return GetLocalizedString("Invoice");
        }

        /// <summary>
        /// Returns date tax data for printing.
        /// </summary>
        protected override IEnumerable<byte> GetDateTaxData(PrintableInvoice document)
        {
            var list = new List<byte>();

            // Non-VAT versions get an empty list, so no tax date line is printed.
            if (!IsVatPayerPrintVersion(document))
            {
                return list;
            }
            list.AddRange(Printer.GetBytes(GetLocalizedString("PrintVatDate") + Printer.BlankSpace(1, ' ') + ConvertDateTimeAsPrintableStringString(document.DateTax)));
            list.AddRange(Printer.LineFeed);

            return list;
        }

        /// <summary>
        /// Returns notice data for printing.
        /// </summary>
        protected override IEnumerable<byte> GetNoticeData(PrintableInvoice document)
        {
            var list = new List<byte>();

            // The company's InvWarning text is wrapped by FormatLongString and closed with a line
            // feed.
            list.AddRange(Printer.FormatLongString(document.Company.InvWarning, false));
            list.AddRange(Printer.LineFeed);

            return list;
        }

        #endregion
    }
}
