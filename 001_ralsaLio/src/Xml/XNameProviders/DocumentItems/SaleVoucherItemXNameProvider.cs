/*
 * Names sale voucher item elements "prodejkaItem" in ProNamespace; every other item name comes
 * from the base class.
 */
using System.Xml.Linq;
using ralsaLio.Constants.Xml;
using ralsaLio.Models.Documents.SaleVoucher;

namespace ralsaLio.Xml.XNameProviders.DocumentItems
{
    public class SaleVoucherItemXNameProvider : DocumentItemXNameProviderBase<DocumentItem>
    {
        protected override XNamespace Namespace => XmlNamespace.ProNamespace;
        protected override string Item => "prodejkaItem";
    }
}
