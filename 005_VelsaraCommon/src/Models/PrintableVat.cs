namespace Velsara.Common.Models
{
    /// <summary>
    /// Base and VAT summed for one VAT rate.
    /// </summary>
    public class PrintableVat
    {
        /// <summary>
        /// Rate code: 1 high, 2 low, 3 third, 0 zero rate.
        /// </summary>
        public int VatRate { get; set; }

        public string VatName { get; set; }

        public decimal AmountWithoutVat { get; set; }

        public decimal Vat { get; set; }
    }
}
