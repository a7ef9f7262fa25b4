/*
 * Sale voucher filter adding nothing to DocumentTypeFilterBase; its constructor is empty.
 */
namespace ralsaLio.Controls.Filters
{
    public class SaleVoucherTypeFilter : DocumentTypeFilterBase
    {
        public SaleVoucherTypeFilter()
        {
        }
    }
}
