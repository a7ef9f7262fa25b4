/*
 * Stock quantity states: positive, negative, or negative through delayed-document or app-property
 * items.
 */
namespace ralsaLio.Constants
{
    public enum StockItemsQuantityState
    {
        Positive,
        Negative,
        NegativeByDelayedDocumentItemsOrAppPropertyItems
    }
}
