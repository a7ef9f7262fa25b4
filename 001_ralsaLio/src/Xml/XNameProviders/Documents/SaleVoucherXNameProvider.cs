/*
 * Gives sale voucher documents the prodejka element names under the "pro" prefix and ProNamespace,
 * which qualifies every name from the base class.
 */
using System.Xml.Linq;
using ralsaLio.Constants.Xml;
using ralsaLio.Models.Documents.SaleVoucher;

namespace ralsaLio.Xml.XNameProviders.Documents
{
    public class SaleVoucherXNameProvider : DocumentXNameProviderBase<Document, DocumentItem>
    {
        protected override string Document => "prodejka";
        protected override string DocumentResponse => "prodejkaResponse";
        protected override string Header => "prodejkaHeader";
        protected override string Detail => "prodejkaDetail";
        protected override string Summary => "prodejkaSummary";

        public override string NamespacePreffix => "pro";

        public override XNamespace Namespace => XmlNamespace.ProNamespace;
    }
}
