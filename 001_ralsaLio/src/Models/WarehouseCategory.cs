/*
 * Company-database warehouse category with an optional parent, a display sequence, an IsDisplayed
 * flag, a picture name and an IsDeleted flag. TileName returns Name, and Items holds child
 * categories in memory only.
 */
using ralsaLio.Database.Attributes;
using SQLite;
using System;
using System.Collections.Generic;

namespace ralsaLio.Models
{
    [CompanyDatabase]
    [Table("WarehouseCategory")]
    public class WarehouseCategory : EntityBase, IPhSync, IWarehouse, IParentChildRelation
    {
        public Guid? ParentId { get; set; }

        public int PhId { get; set; }

        [MaxLength(48)]
        public string Name { get; set; }

        [Ignore]
        public string TileName => Name;

        [MaxLength(1024)]
        public string Description { get; set; }

        public int Sequence { get; set; }

        public bool IsDisplayed { get; set; }

        [MaxLength(200)]
        public string PictureName { get; set; }

        [Ignore]
        public List<WarehouseCategory> Items { get; set; }

        public bool IsDeleted { get; set; }

        /// <summary>
        /// Starts Items as an empty list, so children can be added without a null check.
        /// </summary>
        public WarehouseCategory()
        {
            Items = new List<WarehouseCategory>();
        }
    }
}
