/*
 * Lightweight division projection: id, optional parent and code texts.
 */
using System;

namespace ralsaLio.Models
{
    public class WarehouseDivisionRelation : EntityBase, IParentChildRelation
    {
        public Guid? ParentId { get; set; }
        public string Code { get; set; }
        public string CodeNormalized { get; set; }
    }
}
