/*
 * Draws the item table without VAT columns by passing withVat as false to the base constructor.
 * The rows, sums and rate lookup all work the same way as in the VAT table.
 */
using System.Collections.Generic;
using ralsaLio.Models.Documents;
using ralsaLio.Utils.Calculations;
using Velsara.Pdf.Constants;
using Velsara.Pdf.PDF;

namespace ralsaLio.Export
{
    /// <summary>
    /// Item table of a cash-box document without VAT columns.
    /// </summary>
    public abstract class KasaPdfInvoiceItemTableNeplatce<TInvoice, TItem> : KasaPdfInvoiceItemTable<TInvoice, TItem>
        where TInvoice : IDocument
    {
        protected KasaPdfInvoiceItemTableNeplatce(float relativePositionY, PdfInvoice document, TInvoice invoice, int offset, bool firstTable, List<VatRateItem> vatRateItems, LanguageTypeEnum language, bool isNonVatPayer)
            : base(relativePositionY, document, invoice, offset, firstTable, vatRateItems, false)
        {
        }
    }
}
