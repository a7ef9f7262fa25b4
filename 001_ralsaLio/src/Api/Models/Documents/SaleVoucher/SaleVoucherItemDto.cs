/*
 * Defines a sale voucher item that adds the Eet item type required by IEetItemSupportDto.
 */
using ralsaLio.Eet;

namespace ralsaLio.Api.Models.Documents.SaleVoucher
{
    public class SaleVoucherItemDto : DocumentItemDtoBase, IEetItemSupportDto
  {
        public EetItemType EetItemType { get; set; }
    }
}
