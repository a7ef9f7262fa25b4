/*
 * Groups SaleVoucherGridRow rows under a title and carries a separately assigned total amount.
 */
using ralsaLio.Models.Documents.SaleVoucher;
using System.Collections.Generic;

namespace ralsaLio.Models.GridRowGroups
{
    public class SaleVoucherGridRowGroup : GridRowGroupBase<SaleVoucherGridRow>
    {
        /// <summary>
        /// Not derived from the rows: it stays 0 until a caller sets it.
        /// </summary>
        public decimal TotalAmount { get; set; }

        public SaleVoucherGridRowGroup() : base()
        {
        }

        public SaleVoucherGridRowGroup(string title, IEnumerable<SaleVoucherGridRow> collection)
            : base(title, collection)
        {
        }
    }
}
