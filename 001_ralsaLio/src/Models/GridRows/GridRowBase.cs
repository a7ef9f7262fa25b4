/*
 * Base for report rows, holding an Amount that totals read through an overridable hook.
 */
namespace ralsaLio.Models.GridRows
{
    public abstract class GridRowBase : EntityBase
    {
        public decimal Amount { get; set; }

        public virtual decimal GetAmountForTotalAmountCalculation()
        {
            return this.Amount;
        }
    }
}
