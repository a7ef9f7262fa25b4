/*
 * Counts sale vouchers against their limit, naming them in messages with the localized sale
 * voucher string.
 */
using ralsaLio.Models.Documents.SaleVoucher;
using ralsaLio.Resources;

namespace ralsaLio.Services.RecordCountService
{
	public class SaleVoucherAgendaRecordCountService : AgendaRecordCountServiceBase<Document>
	{
		protected override string RecordTypeName => Strings.SaleVoucher;
	}
}
