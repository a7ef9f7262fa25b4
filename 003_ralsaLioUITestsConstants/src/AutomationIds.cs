/*
 * Holds string constants, grouped into regions by screen area, that each equal their own
 * identifier text because every value comes from nameof; for example, CashBoxDeleteButton holds
 * "CashBoxDeleteButton".
 */
namespace ralsaLio.UITests.Constants
{
    /// <summary>
    /// Every member is a const, so its value is copied into any compiled caller, and code in
    /// another assembly keeps the old text until it is rebuilt.
    /// </summary>
    public class AutomationIds
    {
        /// <summary>
        /// Renaming a constant also changes its string value, so anything matching the old text
        /// elsewhere must be renamed with it.
        /// </summary>
        public const string AddressBookCollectionView = nameof(AddressBookCollectionView);

        #region CashBox
        
        public const string CashBoxTileItems = nameof(CashBoxTileItems);
        public const string CashBoxDocumentItems = nameof(CashBoxDocumentItems);
        public const string CashBoxShowDocumentItemsButton = nameof(CashBoxShowDocumentItemsButton);
        public const string CashBoxDeleteButton = nameof(CashBoxDeleteButton);
        public const string CashBoxCloseDocumentItemsButton = nameof(CashBoxCloseDocumentItemsButton);
        public const string CashBoxSellingPricePicker = nameof(CashBoxSellingPricePicker);
        public const string CashBoxDeleteBusinessPartnerButton = nameof(CashBoxDeleteBusinessPartnerButton);
        public const string CashBoxCreateDelayedDocumentToolbarItem = nameof(CashBoxCreateDelayedDocumentToolbarItem);

        #endregion


        #region DocumentItemEditorPopup

        public const string DocumentItemEditCloseButton = nameof(DocumentItemEditCloseButton);
        public const string DocumentItemEditAvailableQuantityEntry = nameof(DocumentItemEditAvailableQuantityEntry);
        public const string DocumentItemEditQuantityEntry = nameof(DocumentItemEditQuantityEntry);

        #endregion


        #region DocumentItemGridCell

        public const string DocumentItemGridText = nameof(DocumentItemGridText);
        public const string DocumentItemGridUnitPrice = nameof(DocumentItemGridUnitPrice);

        #endregion


        /// <summary>
        /// The constants below sit outside any region; regions only group code in editors and do
        /// not change any value.
        /// </summary>
        public const string DocumentGridDocumentNumber = nameof(DocumentGridDocumentNumber);
        public const string MenuItemsView = nameof(MenuItemsView);
        public const string StockItemDetailAvailableQuantityEntry = nameof(StockItemDetailAvailableQuantityEntry);
        public const string TileUnitPrice = nameof(TileUnitPrice);
        public const string TileAvailableQuantity = nameof(TileAvailableQuantity);
    }
}
