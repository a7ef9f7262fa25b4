/*
 * Provides a display row for one child stock item in a grid, exposing formatted quantity text for
 * binding. Most quantity setters raise only a notification for the derived text they affect, not
 * for their own name, and only when the value changes. AvailableQuantityText and
 * QuantityWithUnitOfMeasurement are computed on each read from the current fields.
 */
using ralsaLio.Utils;
using Velsara.Common.Extensions;
using System;

namespace ralsaLio.Models
{
    public class StockItemChildGridRow : EntityBase
    {
        public Guid StockItemGuid { get; set; }

        public string Name { get; set; }

        public int Type { get; set; }

        private decimal phReservedQuantity;
        /// <summary>
        /// Only AvailableQuantityText is notified, because that is the value bound to the grid. The
        /// same applies to ReclamationQuantity, Quantity, ReservedQuantity and ServicedQuantity.
        /// </summary>
        public decimal PhReservedQuantity
        {
            get { return phReservedQuantity; }
            set
            {
                if (phReservedQuantity != value)
                {
                    phReservedQuantity = value;
                    OnPropertyChanged("AvailableQuantityText");
                }
            }
        }

        private decimal reclamationQuantity;
        public decimal ReclamationQuantity
        {
            get { return reclamationQuantity; }
            set
            {
                if (reclamationQuantity != value)
                {
                    reclamationQuantity = value;
                    OnPropertyChanged("AvailableQuantityText");
                }
            }
        }

        private string unitOfMeasurement;
        public string UnitOfMeasurement
        {
            get { return unitOfMeasurement; }
            set
            {
                // A change of unit raises only QuantityWithUnitOfMeasurement, although
                // AvailableQuantityText also appends the unit.
                if (unitOfMeasurement != value)
                {
                    unitOfMeasurement = value;
                    OnPropertyChanged("QuantityWithUnitOfMeasurement");
                }
            }
        }

        private decimal price;
        public decimal Price
        {
            get { return price; }
            set
            {
                // Price raises its own name on every assignment, with no equality check.
                price = value;
                OnPropertyChanged("Price");
            }
        }

        private decimal quantityDeliverFromWarehouse;
        public decimal QuantityDeliverFromWarehouse
        {
            get { return quantityDeliverFromWarehouse; }
            set
            {
                if (quantityDeliverFromWarehouse != value)
                {
                    quantityDeliverFromWarehouse = value;
                    OnPropertyChanged("QuantityWithUnitOfMeasurement");
                }
            }
        }

        private decimal quantity;
        public decimal Quantity
        {
            get { return quantity; }
            set
            {
                if (quantity != value)
                {
                    quantity = value;
                    OnPropertyChanged("AvailableQuantityText");
                }
            }
        }

        /// <summary>
        /// The delivered quantity is formatted with decimal.ToString under the current culture. For
        /// example, 3 with unit "kg" gives "3 kg", while 3 with a null, empty or whitespace unit
        /// gives just "3", with no trailing space.
        /// </summary>
        public string QuantityWithUnitOfMeasurement
        {
            get
            {
                if (string.IsNullOrWhiteSpace(UnitOfMeasurement))
                {
                    return QuantityDeliverFromWarehouse.ToString();
                }
                else
                {
                    return QuantityDeliverFromWarehouse.ToString() + " " + UnitOfMeasurement;
                }
            }
        }

        private decimal reservedQuantity;
        public decimal ReservedQuantity
        {
            get { return reservedQuantity; }
            set
            {
                if (reservedQuantity != value)
                {
                    reservedQuantity = value;
                    OnPropertyChanged("AvailableQuantityText");
                }
            }
        }

        private decimal servicedQuantity;
        public decimal ServicedQuantity
        {
            get { return servicedQuantity; }
            set
            {
                if (servicedQuantity != value)
                {
                    servicedQuantity = value;
                    OnPropertyChanged("AvailableQuantityText");
                }
            }
        }

        private decimal AvailableQuantity
        {
            // Passes the five stored quantities to StockItemsQuantityHelper, with decimal.Zero in
            // the fifth argument position.
            get { return StockItemsQuantityHelper.GetAvailableQuantity(Quantity, PhReservedQuantity, ReclamationQuantity, ReservedQuantity, decimal.Zero, ServicedQuantity); }
        }

        public string AvailableQuantityText
        {
            get
            {
                // Text-type items have no stock, so they show an empty string instead of a
                // quantity.
                if (Type == (int)Constants.StockItemType.Text)
                {
                    return string.Empty;
                }

                // Unlike QuantityWithUnitOfMeasurement, this always appends a space and the unit,
                // even when the unit is null or empty.
                return AvailableQuantity.ToCzString(4, 2) + " " + UnitOfMeasurement;
            }
        }
    }
}
