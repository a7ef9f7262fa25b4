namespace Velsara.Calculations.DataModels
{
    /// <summary>
    /// Result of splitting a price into the tax base and the VAT.
    /// </summary>
    public class TaxBaseAndVat
    {

        /// <summary>
        /// Getter or setter for tax base property
        /// </summary>
        public decimal TaxBase { get; set; }

        /// <summary>
        /// Getter or setter for vat property
        /// </summary>
        public decimal Vat { get; set; }

        public TaxBaseAndVat()
        {
        }

        public TaxBaseAndVat(decimal taxBase, decimal vat)
        {
            this.TaxBase = taxBase;
            this.Vat = vat;
        }
    }
}
