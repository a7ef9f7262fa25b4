using System.Collections.Generic;
using ralsaLio.Models.Documents.IssueSlip;
using ralsaLio.Utils.Calculations;
using Velsara.Pdf.Constants;
using Velsara.Pdf.PDF;

namespace ralsaLio.Export
{
    /// <summary>
    /// Table setup for the <see cref="IssueSlipPdfBillOfDelivery"/> PDF generator.
    /// </summary>
    public class IssueSlipPdfItemTable : KasaPdfInvoiceItemTable<IssueSlip, IssueSlipItem>
    {
        /// <inheritdoc cref="KasaPdfInvoiceItemTable{TInvoice,TItem}"/>
        public IssueSlipPdfItemTable(float relativePositionY, PdfInvoice document, IssueSlip doc, 
            int offset, bool firstTable, List<VatRateItem> vatRateItems, bool isNonVatPayer, LanguageTypeEnum language) 
            : base(relativePositionY, document, doc, offset, firstTable, vatRateItems, isNonVatPayer, language)
        {
        }
    }
}
