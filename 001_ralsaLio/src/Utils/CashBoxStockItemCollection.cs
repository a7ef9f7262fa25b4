/*
 * Observable range collection of simple stock items that switches on the base class's duplicate
 * guard.
 */
using System.Collections.Generic;
using ralsaLio.Models;
using ralsaLio.Services;

namespace ralsaLio.Utils
{
    public class CashBoxStockItemCollection : RangeSupportObservableCollection<StockItemSimple>
    {
        public override bool DoNotAllowDuplicates => true;
        /// <summary>
        /// A new GuidEqualityComparer is created on each read of this property.
        /// </summary>
        public override IEqualityComparer<StockItemSimple> Comparer => new GuidEqualityComparer<StockItemSimple>();

        public CashBoxStockItemCollection()
        {
        }

        public CashBoxStockItemCollection(IEnumerable<StockItemSimple> items)
            : base(items)
        {
        }
    }
}
