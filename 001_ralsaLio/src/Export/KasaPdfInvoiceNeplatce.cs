using System.Collections.Generic;
using ralsaLio.Models.Documents;
using Velsara.Pdf.Model;

namespace ralsaLio.Export
{
    /// <summary>
    /// A4 PDF of a cash-box document without VAT, for a company that is not a VAT payer.
    /// </summary>
    public abstract class KasaPdfInvoiceNeplatce<TDocument, TItem> : KasaPdfInvoice<TDocument, TItem>
        where TDocument : IDocument
    {
        protected KasaPdfInvoiceNeplatce(TDocument document, PdfAdditionalData pdfAdditionalData, Dictionary<string, object> context)
            : base(document, pdfAdditionalData, context)
        {
        }

        protected override bool WithVat => false;
    }
}
