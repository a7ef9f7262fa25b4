namespace ralsaLio.Constants
{
    /// <summary>
    /// Numbering starts at 1, so Product is 5.
    /// </summary>
    public enum StockItemType
    {
        Card = 1,
        Text,
        Service,
        Complet,
        Product,
        Suite,
    }
}
