/*
 * Packs the inputs of a price recalculation into string parameters for an App Center exception
 * report; values are formatted with the current culture, and no Summary entry is added.
 */
namespace ralsaLio.AppCenter.Params.Exception
{
    internal class AppCenterRecalculateExceptionParams : AppCenterParamsBase
    {
        public AppCenterRecalculateExceptionParams(decimal quantity, decimal unitPrice, decimal discount, bool isVatIncluded, int vatRate)
        {
            this.Add("Quantity", quantity.ToString());
            this.Add("UnitPrice", unitPrice.ToString());
            this.Add("Discount", discount.ToString());
            this.Add("IsVatIncluded", isVatIncluded.ToString());
            this.Add("VatRate", vatRate.ToString());
        }
    }
}
