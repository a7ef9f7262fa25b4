using System;
using System.Collections.Generic;

namespace Velsara.Common.Models
{
    /// <summary>
    /// Sales of one part of the report period, one row per payment method, with their total.
    /// </summary>
    public class SalesByPaymentMethodsPartialReport
    {
        public DateTime StartOfPartialPeriod { get; set; }

        public DateTime EndOfPartialPeriod { get; set; }

        public List<SaleByPaymentMethod> SalesByPaymentMethods { get; set; }

        public string TotalSumLabel { get; set; }

        public decimal TotalSum { get; set; }
    }
}
