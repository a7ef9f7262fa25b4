/*
 * A list of per-VAT-rate SumOfAmounts plus the document's nonzero rounding difference.
 */
using System.Collections.Generic;

namespace ralsaLio.Utils.Calculations
{
    public class DocumentAmounts : List<SumOfAmounts>
    {
        public decimal Rounding
        {
            get;
            set;
        }

        public DocumentAmounts() : base() { }
    }
}
