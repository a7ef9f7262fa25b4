/*
 * Holds price, quantity, VAT rate and discount as public fields.
 */
using Xamarin.Forms;

namespace ralsaLio.Controls
{
    public class KeyboardOutput
    {
        public decimal Price;
        public decimal Quantity;
        /// <summary>
        /// Int, unlike the decimal discount, so fractional rates cannot be stored.
        /// </summary>
        public int VatRate;
        public decimal DiscountPercentage;
    }
}
