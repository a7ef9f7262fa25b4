/*
 * Names sale voucher XML exports, using the localized singular and plural sale voucher strings as
 * the file name prefixes.
 */
using ralsaLio.Models.Documents.SaleVoucher;
using ralsaLio.Resources;

namespace ralsaLio.Services.FileNameProviders.XmlFileNameProviders
{
	public class SaleVoucherXmlFileNameProvider : DocumentXmlFileNameProviderBase<Document, DocumentItem>
	{
		protected override string SingleDocumentFileNamePrefix => Strings.SaleVoucher;
		protected override string MultipleDocumentsFileNamePrefix => Strings.SaleVouchers;
	}
}
