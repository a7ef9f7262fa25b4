/*
 * Extends document XML serialization for sale vouchers with one accounting XDocument, an optional
 * package number and a day-by-day flag.
 */
using ralsaLio.Models.Documents.SaleVoucher;
using System.Collections.Generic;
using System.Xml.Linq;

namespace ralsaLio.Xml.SerializationServices.Documents
{
    public interface
        ISaleVoucherXmlSerializationService : IDocumentXmlSerializationService<Document, DocumentItem>
    {
        XDocument GetXmlAccounting(IEnumerable<Document> documents, int? packageNumber, bool accountDayByDay);
    }
}
