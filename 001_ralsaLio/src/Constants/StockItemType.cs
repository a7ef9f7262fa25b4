namespace ralsaLio.Constants
{
    /// <summary>
    /// Numbering starts at 1, so Product is 5. The kinds after Suite are not held by imported
    /// stock items.
    /// </summary>
    public enum StockItemType
    {
        Card = 1,
        Text,
        Service,
        Complet,
        Product,
        Suite,
        CompletElement,
        CompletWithChildQuantity,
        SystemService,
        ProductHistory,
        PriceLevel,
        EventProduct,
        CustomTileItem,
        WarehouseCategory,
        SpecialCategory,
    }
}
