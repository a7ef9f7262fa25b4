/*
 * Binds the response import base to sale vouchers: it uses the sale voucher repository, reads
 * files named by XmlFileName "PH", and reports sale-voucher progress.
 */
using ralsaLio.Constants.Xml;
using ralsaLio.Models.Documents.SaleVoucher;
using ralsaLio.Repositories.CompanyDatabase.Documents;
using ralsaLio.Resources;

namespace ralsaLio.Xml
{
    public class ResponseSaleVoucherImportManager : ResponseDocumentsImportManagerBase<Document, DocumentItem, SaleVoucherRepository>
    {
        protected override string XmlFileName => "PH";
        protected override AgendaType AgendaType => AgendaType.Document;
        protected override string ProgressMessage => Strings.SynchronizationOfSaleVouchersResponse;
    }
}
