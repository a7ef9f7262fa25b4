/*
 * Grid row for a stock item tied to another item, showing a price, a delivery quantity with its
 * unit, and an available quantity. The setters of Quantity, PhReservedQuantity,
 * ReclamationQuantity, ReservedQuantity and ServicedQuantity skip unchanged values and notify
 * AvailableQuantityText. UnitOfMeasurement and QuantityDeliverFromWarehouse notify
 * QuantityWithUnitOfMeasurement instead. AvailableQuantity is private and is recomputed on each
 * read of AvailableQuantityText.
 */
using System;
using Velsara.Common.Constants;
using Velsara.Common.Extensions;
using ralsaLio.Utils;

namespace ralsaLio.Models
{
    public class TiedStockItemGridRow : EntityBase
    {
        private decimal phReservedQuantity;
        private decimal reclamationQuantity;
        private string unitOfMeasurement;
        private decimal price;
        private decimal quantityDeliverFromWarehouse;
        private decimal quantity;
        private decimal reservedQuantity;
        private decimal servicedQuantity;

        public Guid StockItemGuid { get; set; }
        public string Name { get; set; }
        public int Type { get; set; }
        /// <summary>
        /// Unchanged assignments are ignored; the other quantity setters follow the same
        /// check-then-notify pattern.
        /// </summary>
        public decimal PhReservedQuantity { get => phReservedQuantity;
            set
            {
                if (phReservedQuantity != value)
                {
                    phReservedQuantity = value;
                    OnPropertyChanged(nameof(AvailableQuantityText));
                }

            }
        }

        public decimal ReclamationQuantity
        {
            get => reclamationQuantity;
            set
            {
                if (reclamationQuantity != value)
                {
                    reclamationQuantity = value;
                    OnPropertyChanged(nameof(AvailableQuantityText));
                }
            }
        }

        public string UnitOfMeasurement
        {
            get => unitOfMeasurement;
            set
            {
                if (unitOfMeasurement != value)
                {
                    unitOfMeasurement = value;
                    // Only QuantityWithUnitOfMeasurement is notified here. AvailableQuantityText
                    // also appends this unit, so that text refreshes only on the next quantity
                    // change.
                    OnPropertyChanged(nameof(QuantityWithUnitOfMeasurement));
                }
            }
        }
        /// <summary>
        /// Price has no equality check, so every assignment raises a notification, even when the
        /// value is the same.
        /// </summary>
        public decimal Price { get => price; 
            set
            {
                price = value;
                OnPropertyChanged(nameof(Price));
            } 
        }
        /// <summary>
        /// Notifies only the combined delivery text, since AvailableQuantity does not read this
        /// value.
        /// </summary>
        public decimal QuantityDeliverFromWarehouse { get => quantityDeliverFromWarehouse; 
            set
            {
                if(quantityDeliverFromWarehouse != value)
                {
                    quantityDeliverFromWarehouse = value;
                    OnPropertyChanged(nameof(QuantityWithUnitOfMeasurement));
                }
            }
        }
        public decimal Quantity
        {
            get => quantity;
            set
            {
                if (quantity != value)
                {
                    quantity = value;
                    OnPropertyChanged(nameof(AvailableQuantityText));
                }
            }
        }
        public string QuantityWithUnitOfMeasurement
        {
            get
            {
                // A blank or null unit yields the bare number; otherwise the result is number,
                // space, unit. For example, 3 with "kg" gives "3 kg", while 3 with "  " gives "3".
                // The decimal is formatted with the current culture.
                if (string.IsNullOrWhiteSpace(UnitOfMeasurement))
                    return QuantityDeliverFromWarehouse.ToString();

                return QuantityDeliverFromWarehouse + " " + UnitOfMeasurement;
            }
        }
        public decimal ReservedQuantity
        {
            get => reservedQuantity;
            set
            {
                if (reservedQuantity != value)
                {
                    reservedQuantity = value;
                    OnPropertyChanged(nameof(AvailableQuantityText));
                }
            }
        }
        public decimal ServicedQuantity
        {
            get => servicedQuantity;
            set
            {
                if (servicedQuantity != value)
                {
                    servicedQuantity = value;
                    OnPropertyChanged(nameof(AvailableQuantityText));
                }
            }
        }
        /// <summary>
        /// Passes 0 in the fifth slot, the one StockItemSimple fills with CurrentDocumentQuantity,
        /// so no current-document quantity enters the calculation for grid rows.
        /// </summary>
        private decimal AvailableQuantity => StockItemsQuantityHelper.GetAvailableQuantity(Quantity, PhReservedQuantity, 
            ReclamationQuantity, ReservedQuantity, 0, ServicedQuantity);
        public string AvailableQuantityText
        {
            get
            {
                // Service items return an empty string; every other type, including int values
                // outside the enum, gets the formatted quantity and unit.
                var itemType = (Constants.StockItemType)Type;
                if (itemType == Constants.StockItemType.Service)
                    return string.Empty;

                return $"{AvailableQuantity.ToCzString(4, 2)} {UnitOfMeasurement}";
            }

        }
    }
}
