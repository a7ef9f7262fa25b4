using ralsaLio.Eet;
using System;
using SQLite;

namespace ralsaLio.Models.Documents
{
    /// <summary>
    /// Base for line items of every document kind. Properties the UI binds to raise change
    /// notifications, while the others are stored without notifying. Members marked [Ignore] are
    /// derived values or UI state and are not written to the database.
    /// </summary>
    public abstract class DocumentItemBase : EntityBase, ICalculableItem, IDocumentItem
    {
        #region Implementation of IDocumentItem

        /// <summary>
        /// Document item master identifier
        /// </summary>
        public Guid MasterId { get; set; }

        /// <summary>
        /// Item template identifier
        /// </summary>
        public Guid? ItemTemplateId { get; set; }

        /// <summary>
        /// Type of item template
        /// </summary>
        public int? ItemTemplateType { get; set; }

        /// <summary>
        /// Stock item template was deleted
        /// </summary>
        [Ignore]
        public bool IsItemTemplateDeleted { get; set; }

        /// <summary>
        /// Document item code
        /// </summary>
        [MaxLength(64)]
        public string Code { get; set; }

        /// <summary>
        /// Document item unit of measurement
        /// </summary>
        private string unitOfMeasurement;

        /// <summary>
        /// MaxLength sets the width of the stored column, so values longer than this must be
        /// shortened before saving.
        /// </summary>
        [MaxLength(10)]
        public string UnitOfMeasurement
        {
            get => unitOfMeasurement;
            set { unitOfMeasurement = value; OnPropertyChanged(nameof(UnitOfMeasurement)); }
        }

        /// <summary>
        /// Document item discount percentage
        /// </summary>
        private decimal discountPercentage;

        public decimal DiscountPercentage
        {
            get => discountPercentage;
            set { discountPercentage = value; OnPropertyChanged(nameof(DiscountPercentage)); }
        }

        /// <summary>
        /// Document item text
        /// </summary>
        private string text;

        [MaxLength(90)]
        public string Text
        {
            get => text;
            set { text = value; OnPropertyChanged(nameof(Text)); }
        }

        /// <summary>
        /// Text shorten to 18 chars for easy template search
        /// </summary>
        [Ignore]
        public string TextShort => Text == null || Text.Length <= 18 ? Text : Text.Substring(0, 18) + "…";

        /// <summary>
        /// Document item vat rate type
        /// </summary>
        private int vatRate;

        /// <summary>
        /// VatRate is stored as an int and cast directly to VatRateTypeEnum. Stored values must
        /// therefore follow that enum's numbering.
        /// </summary>
        public int VatRate
        {
            get => vatRate;
            set { vatRate = value; OnPropertyChanged(nameof(VatRate)); }
        }

        /// <summary>
        /// Document item vat rate type in eet format
        /// </summary>
        [Ignore]
        public Velsara.Calculations.Constants.VatRateTypeEnum AlredorVatRateType => (Velsara.Calculations.Constants.VatRateTypeEnum)VatRate;

        /// <summary>
        /// Document item vat is included
        /// </summary>
        private bool isVatIncluded;

        public bool IsVatIncluded
        {
            get => isVatIncluded;
            set { isVatIncluded = value; OnPropertyChanged(nameof(IsVatIncluded)); }
        }

        /// <summary>
        /// Document item quantity
        /// </summary>
        private decimal quantity;

        /// <summary>
        /// Quantity, UnitPrice and DiscountPercentage only raise notifications. Changing them does
        /// not recompute Price or Vat here, so the document totals have to be recalculated
        /// elsewhere.
        /// </summary>
        public decimal Quantity
        {
            get => quantity;
            set { quantity = value; OnPropertyChanged(nameof(Quantity)); }
        }

        /// <summary>
        /// Document item unit price
        /// </summary>
        private decimal unitPrice;

        public decimal UnitPrice
        {
            get => unitPrice;
            set { unitPrice = value; OnPropertyChanged(nameof(UnitPrice)); }
        }

        /// <summary>
        /// Document item price
        /// </summary>
        private decimal price;

        /// <summary>
        /// Setting Price also notifies PriceWithVat, because PriceWithVat is derived as Price +
        /// Vat. For example, Price 100 with Vat 21 gives 121.
        /// </summary>
        public decimal Price
        {
            get => price;
            set
            {
                price = value;
                OnPropertyChanged(nameof(Price));
                OnPropertyChanged(nameof(PriceWithVat));
            }
        }

        /// <summary>
        /// Document item vat
        /// </summary>
        public decimal Vat { get; set; }

        /// <summary>
        /// Document item price with vat
        /// </summary>
        public decimal PriceWithVat => Price + Vat;

        /// <summary>
        /// Reverse charge was used (only for eet)
        /// </summary>
        [Ignore]
        public bool ReverseCharge => false;

        /// <summary>
        /// Document item is stock item
        /// </summary>
        public bool? IsStockItem { get; set; }

        /// <summary>
        /// Document item id of parent item
        /// </summary>
        public Guid? ParentItemId { get; set; }

        /// <summary>
        /// Document item relation type
        /// </summary>
        public int RelationType { get; set; }

        /// <summary>
        /// Document item is selected
        /// </summary>
        private bool isSelected;

        /// <summary>
        /// Selection is UI-only state. The equality check stops repeated assignments of the same
        /// value from raising notifications.
        /// </summary>
        [Ignore]
        public bool IsSelected
        {
            get => isSelected;
            set
            {
                if (isSelected != value)
                {
                    isSelected = value;
                    OnPropertyChanged(nameof(IsSelected));
                }
            }
        }

        /// <summary>
        /// Document item centre
        /// </summary>
        public int? Centre { get; set; }

        /// <summary>
        /// Document item operation
        /// </summary>
        public int? Operation { get; set; }

        /// <summary>
        /// Document item additional text
        /// </summary>
        private string additionalText;

        /// <summary>
        /// Unlike Text, AdditionalText raises a notification only when the value actually changes.
        /// </summary>
        [MaxLength(90)]
        public string AdditionalText
        {
            get => additionalText;
            set
            {
                if (additionalText != value)
                {
                    additionalText = value;
                    OnPropertyChanged(nameof(AdditionalText));
                }
            }
        }

        #endregion Implementation of IDocumentItem

        #region Eet

        /// <summary>
        /// Document item eet type
        /// </summary>
        [Ignore]
        public virtual EetItemType EetItemType { get; set; }

        #endregion Eet
    }
}
