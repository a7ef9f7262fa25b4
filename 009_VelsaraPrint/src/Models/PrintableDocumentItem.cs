using System;

namespace Velsara.Print.Models
{
    /// <summary>
    /// Class represents a printable data object - receipt line
    /// </summary>
    public class PrintableDocumentItem
    {
        #region Main properties
        /// <summary>
        /// Item id number
        /// </summary>
        public Guid Id { get; set; }
        /// <summary>
        /// Code from catalogue item.
        /// </summary>
        public string Code { get; set; }
        /// <summary>
        /// Name from catalogue item.
        /// </summary>
        public string Text { get; set; }
        /// <summary>
        /// Id number of main item for subordinates items in completes and suite items.
        /// </summary>
        public Guid? ParentItemId { get; set; }
        /// <summary>
        /// Add some notes, for example serial numbers.
        /// </summary>
        public string Note { get; set; }
        /// <summary>
        /// VAT rate.
        /// </summary>
        public int VatRate { get; set; }
        /// <summary>
        /// Quantity.
        /// </summary>
        public decimal Quantity { get; set; }
        /// <summary>
        /// Price per one item / measure unit.
        /// </summary>
        public decimal UnitPrice { get; set; }
        /// <summary>
        /// Price.
        /// </summary>
        public decimal Price { get; set; }
        /// <summary>
        /// Price per one item / measure unit in the foreign currency.
        /// </summary>
        public decimal UnitPriceInForeignCurrency { get; set; }
        /// <summary>
        /// Price in foreign currency.
        /// </summary>
        public decimal PriceInForeignCurrency { get; set; }
        /// <summary>
        /// VAT in foreign currency.
        /// </summary>
        public decimal PriceVatInForeignCurrency { get; set; }
        /// <summary>
        /// Total price in the foreign currency.
        /// </summary>
        public decimal TotalPriceInForeignCurrency => PriceInForeignCurrency + PriceVatInForeignCurrency;
        /// <summary>
        /// VAT.
        /// </summary>
        public decimal Vat { get; set; }
        /// <summary>
        /// Full unit name. Use UnitOfMeasurementShort where the column allows only four characters.
        /// </summary>
        public string UnitOfMeasurement { get; set; }
        /// <summary>
        /// Represents if document item is item with subordinates items or is subordinated item.
        /// </summary>
        public bool IsCompletOrSuite { get; set; }
        /// <summary>
        /// Represents if item is suite or complet subOrdinated item.
        /// </summary>
        public bool IsCompletOrSuiteItem { get; set; }
        /// <summary>
        /// Represents if document item is text/notification line.
        /// </summary>
        public bool IsTextItem { get; set; }
        /// <summary>
        /// Is liquidation from advance invoice
        /// </summary>
        public bool IsLiquidationFromAdvanceInvoice { get; set; }
        #endregion

        #region Alias properties
        /// <summary>
        /// Unit of measurement shortened to at most four characters.
        /// </summary>
        public string UnitOfMeasurementShort => 
            (UnitOfMeasurement == null || UnitOfMeasurement.Length <= 4) ? UnitOfMeasurement : UnitOfMeasurement.Substring(0, 4);
        /// <summary>
        /// Discount for item in percentage.
        /// </summary>
        public decimal DiscountPercentage { get; set; }
        /// <summary>
        /// Price with VAT.
        /// </summary>
        public decimal PriceWithVat => (Price + Vat);
        /// <summary>
        /// Is VAT included in calculated item price.
        /// </summary>
        public bool IsVatIncluded { get; set; }
        /// <summary>
        /// Is item visible = is returning data allowed.
        /// </summary>
        public bool ShowItem { get; set; }
        /// <summary>
        /// Is showing item price and VAT allowed.
        /// </summary>
        public bool ShowPriceAndVat { get; set; }
        #endregion
    }
}
