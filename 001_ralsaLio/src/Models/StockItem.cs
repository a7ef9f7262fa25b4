/*
 * Describes a stock item stored as a SQLite row, with related collections carried in memory only.
 * Setters with backing fields raise OnPropertyChanged on every assignment, even when the value is
 * unchanged. Copy overwrites this instance's fields from another item, and the related lists are
 * shared rather than duplicated.
 */
using ralsaLio.Eet;
using ralsaLio.Models.Attributtes;
using ralsaLio.Utils;
using SQLite;
using System;
using System.Collections.Generic;

namespace ralsaLio.Models
{
    [Database.Attributes.CompanyDatabase]
    [Table("StockItem")]
    public class StockItem : EntityBase, IPhSync
    {
        public int PhId { get; set; }

        [MaxLength(64)]
        public string Code { get; set; }

        /// <summary>
        /// The indexed normalized columns sit beside the display values Code, Name, Ean and
        /// PluString. Nothing in this class fills them, so whoever sets the display value must keep
        /// its normalized twin in step.
        /// </summary>
        [MaxLength(64), Indexed]
        public string CodeNormalized { get; set; }

        private string name;
        [MaxLength(90)]
        public string Name
        {
            get { return name; }
            set
            {
                // No equality check here: assigning the same name still raises Name, unlike the
                // settings setters.
                name = value;
                OnPropertyChanged("Name");
            }
        }

        [MaxLength(90), Indexed]
        public string NameNormalized { get; set; }

        private string unitOfMeasurement;
        [MaxLength(10)]
        public string UnitOfMeasurement
        {
            get { return unitOfMeasurement; }
            set
            {
                unitOfMeasurement = value;
                OnPropertyChanged("UnitOfMeasurement");
            }
        }

        private decimal discountPercentage;
        public decimal DiscountPercentage
        {
            get { return discountPercentage; }
            set
            {
                discountPercentage = value;
                OnPropertyChanged("DiscountPercentage");
            }
        }

        private decimal quantity;
        public decimal Quantity
        {
            get { return quantity; }
            set
            {
                quantity = value;
                OnPropertyChanged("Quantity");
            }
        }

        public int Type { get; set; }

        [MaxLength(20)]
        public string Ean { get; set; }

        [MaxLength(20), Indexed]
        public string EanNormalized { get; set; }

        public int? Plu { get; set; }

        [MaxLength(6), Indexed]
        public string PluString { get; set; }

        private int vatRate;
        public int VatRate
        {
            get { return vatRate; }
            set
            {
                vatRate = value;
                OnPropertyChanged("VatRate");
            }
        }

        private bool isVatIncluded;
        public bool IsVatIncluded
        {
            get { return isVatIncluded; }
            set
            {
                isVatIncluded = value;
                OnPropertyChanged("IsVatIncluded");
            }
        }

        private decimal unitPrice;
        [Indexed]
        public decimal UnitPrice
        {
            get { return unitPrice; }
            set
            {
                unitPrice = value;
                OnPropertyChanged("UnitPrice");
            }
        }

        public decimal Price { get; set; }

        public decimal Vat { get; set; }

        [Indexed]
        public Guid WarehouseDivisionId { get; set; }

        /// <summary>
        /// Ignore keeps these lists out of the StockItem table, so loading a row from the database
        /// does not fill them by itself.
        /// </summary>
        [Ignore]
        public List<StockItemToWarehouseCategory> StockItemWarehouseCategories { get; set; }

        [Ignore]
        public List<StockItemSellingPrice> SellingPrices { get; set; }

        [Ignore]
        public List<TiedStockItem> TiedStockItems { get; set; }

        public bool IsDeleted { get; set; }

        public bool HasSerialNumber { get; set; }

        public bool HasBatch { get; set; }

        public decimal PhReservedQuantity { get; set; }

        public decimal ReclamationQuantity { get; set; }

        public decimal ServicedQuantity { get; set; }

        public bool HasSales { get; set; }


        [MaxLength(90)]
        public string AdditionalText { get; set; }

        [Ignore]
        public List<StockItemToStockItemChild> StockItemToStockItemChildren { get; set; }

        public EetItemType EetItemType { get; set; }

        public bool IsWeightEan { get; set; }

        /// <summary>
        /// Starts three of the four lists empty; SellingPrices is not created here and stays null
        /// until it is assigned.
        /// </summary>
        public StockItem()
        {
            StockItemWarehouseCategories = new List<StockItemToWarehouseCategory>();
            TiedStockItems = new List<TiedStockItem>();
            StockItemToStockItemChildren = new List<StockItemToStockItemChild>();
        }

        /// <summary>
        /// Assigns the listed fields from stockItem, and each assignment to a notifying property
        /// raises its event. PhId, CodeNormalized, NameNormalized, EanNormalized, IsDeleted,
        /// ServicedQuantity, EetItemType and IsWeightEan are not assigned and keep this instance's
        /// values.
        /// </summary>
        public void Copy(StockItem stockItem)
        {
            Id = stockItem.Id;
            Code = stockItem.Code;
            Name = stockItem.Name;
            UnitOfMeasurement = stockItem.UnitOfMeasurement;
            DiscountPercentage = stockItem.DiscountPercentage;
            Quantity = stockItem.Quantity;
            Type = stockItem.Type;
            Ean = stockItem.Ean;
            Plu = stockItem.Plu;
            PluString = stockItem.PluString;
            VatRate = stockItem.VatRate;
            IsVatIncluded = stockItem.IsVatIncluded;
            UnitPrice = stockItem.UnitPrice;
            Price = stockItem.Price;
            Vat = stockItem.Vat;
            WarehouseDivisionId = stockItem.WarehouseDivisionId;
            // The lists are assigned by reference, so after the copy both items share the same
            // list objects, and a change made through one is seen through the other.
            StockItemWarehouseCategories = stockItem.StockItemWarehouseCategories;
            SellingPrices = stockItem.SellingPrices;
            TiedStockItems = stockItem.TiedStockItems;
            HasSerialNumber = stockItem.HasSerialNumber;
            HasBatch = stockItem.HasBatch;
            PhReservedQuantity = stockItem.PhReservedQuantity;
            ReclamationQuantity = stockItem.ReclamationQuantity;
            HasSales = stockItem.HasSales;
            StockItemToStockItemChildren = stockItem.StockItemToStockItemChildren;
            AdditionalText = stockItem.AdditionalText;
        }
    }
}
