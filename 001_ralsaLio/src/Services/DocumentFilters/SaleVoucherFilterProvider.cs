/*
 * Stores and loads the sale voucher filter under the "SaleVoucherFilter" application property.
 */
using ralsaLio.Models.DocumentFilters;

namespace ralsaLio.Services.DocumentFilters
{
	public class SaleVoucherFilterProvider : DocumentFilterProviderBase<SaleVoucherFilter>
	{
		protected override string FilterAppPropertyName
		{
			get { return "SaleVoucherFilter"; }
		}
	}
}
