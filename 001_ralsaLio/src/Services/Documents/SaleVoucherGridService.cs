/*
 * Grid service for sale voucher rows; all of its behavior comes from DocumentGridServiceBase.
 */
using ralsaLio.Models.Documents.SaleVoucher;
using ralsaLio.Models.QueryParams;

namespace ralsaLio.Services.Documents
{
	public class SaleVoucherGridService : DocumentGridServiceBase<SaleVoucherGridRow, DocumentFilterQueryParams, Document, DocumentItem>
	{
	}
}
