/*
 * A VAT rate with a sort value, tariff, coefficient and key/value pair, fixed through its
 * constructor, serving the IVatRate interface. It has no validity period, and its rate type comes
 * straight from the sort value.
 */
using System;
using Velsara.Calculations.Constants;
using Velsara.Calculations.Interfaces;

namespace ralsaLio.Utils.Calculations
{
    public class VatRateItem : IVatRate
    {
        public int VatSort { get; set; }
        public decimal VatTariff { get; set; }
        public decimal Coefficient { get; set; }
        public string Key { get; set; }
        public string Value { get; set; }
        /// <summary>
        /// Both validity bounds are null, so the rate is never limited in time.
        /// </summary>
        public DateTime? ValidFrom => null;
        public DateTime? ValidTo => null;
        /// <summary>
        /// The rate type is the sort value cast to the enum, so VatSort must hold a matching enum
        /// value.
        /// </summary>
        public VatRateTypeEnum VatRateType => (VatRateTypeEnum)VatSort;

        public VatRateItem(string key, string value, int vatSort, decimal vatTariff, decimal coefficient)
        {
            Key = key;
            Value = value;
            VatSort = vatSort;
            VatTariff = vatTariff;
            Coefficient = coefficient;
        }
    }
}
