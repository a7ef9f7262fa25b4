/*
 * Describes one warehouse division with an optional parent reference, a deletion flag and an
 * optional setting for negative stock quantities.
 */
namespace ralsaLio.Api.Models
{
    using System;

    public class WarehouseDivisionDto : IEntityDto
    {
        public Guid Guid { get; set; }

        public int? PohodaId { get; set; }

        public int? StoreId { get; set; }

        public string Name { get; set; }

        public string Code { get; set; }

        public Guid? ParentId { get; set; }

        public bool IsDeleted { get; set; }

        public bool? IsNegativeStockQuantityAllowed { get; set; }
    }
}
