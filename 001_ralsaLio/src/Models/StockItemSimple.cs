/*
 * Display model for one stock item in lists and tiles. Six stored quantities feed
 * AvailableQuantity, which StockItemsQuantityHelper.GetAvailableQuantity computes on every read
 * with no caching. Each quantity setter ignores an unchanged value. A real change notifies
 * AvailableQuantityText and AvailableQuantityTextForTileItem instead of the quantity property
 * itself. Those two strings render the computed result with UnitOfMeasurement, and the integer
 * Type decides through StockItemType whether they should be shown.
 */
using System;
using Velsara.Common.Constants;
using Velsara.Common.Extensions;
using ralsaLio.Constants;
using ralsaLio.Utils;

namespace ralsaLio.Models
{
    public class StockItemSimple : EntityBase
    {
        /// <summary>
        /// Backing fields exist only for the notifying properties; the remaining properties are
        /// auto-properties that raise nothing when set.
        /// </summary>
        private decimal quantity;
        private decimal phReservedQuantity;
        private decimal reclamationQuantity;
        private decimal reservedQuantity;
        private decimal servicedQuantity;
        private decimal currentDocumentQuantity;
        private decimal unitPrice;

        public string Name { get; set; }
        public string NameNormalized { get; set; }
        
        public decimal Quantity
        {
            get => quantity;
            set
            {
                // An equal assignment is skipped, so reloading identical data fires no
                // notifications; the five setters below repeat this check.
                if (quantity != value)
                {
                    quantity = value;
                    OnPropertyChanged(nameof(AvailableQuantityText));
                    OnPropertyChanged(nameof(AvailableQuantityTextForTileItem));
                }
            }
        }

        public decimal PhReservedQuantity
        {
            get => phReservedQuantity;
            set
            {
                if (phReservedQuantity != value)
                {
                    phReservedQuantity = value;
                    OnPropertyChanged(nameof(AvailableQuantityText));
                    OnPropertyChanged(nameof(AvailableQuantityTextForTileItem));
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
                    OnPropertyChanged(nameof(AvailableQuantityTextForTileItem));
                }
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
                    OnPropertyChanged(nameof(AvailableQuantityTextForTileItem));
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
                    OnPropertyChanged(nameof(AvailableQuantityTextForTileItem));
                }
            }
        }

        public decimal CurrentDocumentQuantity
        {
            get => currentDocumentQuantity;
            set
            {
                if (currentDocumentQuantity != value)
                {
                    currentDocumentQuantity = value;
                    OnPropertyChanged(nameof(AvailableQuantityText));
                    OnPropertyChanged(nameof(AvailableQuantityTextForTileItem));
                }
            }
        }
        
        /// <summary>
        /// Arguments go in the order Quantity, PhReserved, Reclamation, Reserved, CurrentDocument,
        /// Serviced, which is not the declaration order above; the helper's parameter order is what
        /// counts.
        /// </summary>
        public decimal AvailableQuantity => StockItemsQuantityHelper.GetAvailableQuantity(Quantity, PhReservedQuantity,
            ReclamationQuantity, ReservedQuantity, CurrentDocumentQuantity, ServicedQuantity);

        /// <summary>
        /// Both texts call ToCzString on the same value and differ only in the second argument, 2
        /// here and 0 for the tile text. Each appends UnitOfMeasurement after a space, so a null or
        /// empty unit leaves a trailing space.
        /// </summary>
        public string AvailableQuantityText
            => $"{AvailableQuantity.ToCzString(4, 2)} {UnitOfMeasurement}";

        public string AvailableQuantityTextForTileItem =>
            $"{AvailableQuantity.ToCzString(4, 0)} {UnitOfMeasurement}";

        public int Type { get; set; }

        public bool IsAvailableQuantityTextVisible
        {
            get
            {
                // Type is stored as an int and cast without validation, then checked by NotIn
                // against the three tile and category kinds.
                var type = (StockItemType)Type;
                return type.NotIn(StockItemType.CustomTileItem, StockItemType.WarehouseCategory, StockItemType.SpecialCategory);
            }
        }

        /// <summary>
        /// Unlike the quantities, UnitPrice notifies its own name, because no derived text in this
        /// class depends on it.
        /// </summary>
        public decimal UnitPrice
        {
            get => unitPrice;
            set
            {
                if (unitPrice != value)
                {
                    unitPrice = value;
                    OnPropertyChanged(nameof(UnitPrice));
                }
            }
        }

        /// <summary>
        /// UnitOfMeasurement is a plain auto-property, so changing it alone does not refresh the
        /// two quantity texts that include it.
        /// </summary>
        public string UnitOfMeasurement { get; set; }
        public Guid WarehouseDivisionId { get; set; }
        public string Code { get; set; }
        public string CodeNormalized { get; set; }
        public string WarehouseDivisionCode { get; set; }

        public string WarehouseDivisionCodeNormalized { get; set; }
    }
}
