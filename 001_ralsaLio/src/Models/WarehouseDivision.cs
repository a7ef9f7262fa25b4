/*
 * Company-database warehouse division with an optional parent and store, a Code with its
 * normalized copy, a Name and stock flags; TileName shows Code. Items and IsNotPersisted are
 * ignored by SQLite and live only in memory.
 */
using ralsaLio.Database.Attributes;
using SQLite;
using System;
using System.Collections.Generic;

namespace ralsaLio.Models
{
    [CompanyDatabase]
    [Table("WarehouseDivision")]
    public class WarehouseDivision : EntityBase, IPhSync, IWarehouse, IParentChildRelation
    {
        public Guid? ParentId { get; set; }

        public int PhId { get; set; }

        public int? StoreId { get; set; }

        [MaxLength(32)]
        public string Code { get; set; }

        [MaxLength(32)]
        public string CodeNormalized { get; set; }

        [Ignore]
        public string TileName => Code;

        [MaxLength(64)]
        public string Name { get; set; }

        public bool IsOffered { get; set; }

        public bool AllowNegativeStockQuantity { get; set; }

        [Ignore]
        public List<WarehouseDivision> Items { get; set; }

        public bool IsDeleted { get; set; }

        [Ignore]
        public bool IsNotPersisted { get; set; }

        /// <summary>
        /// Items begins empty, so building a tree can append children straight away.
        /// </summary>
        public WarehouseDivision()
        {
            Items = new List<WarehouseDivision>();
        }
    }
}
