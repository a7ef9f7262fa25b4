/*
 * Holds one displayed selling-price row, with validity and VAT shown as strings.
 */
namespace ralsaLio.Models
{
    public class SellingPricesGridRow : EntityBase
    {
        public string Name { get; set; }

        public decimal Price { get; set; }

        public string ValidFromTo { get; set; }

        public string IsWithVat { get; set; }
    }
}
