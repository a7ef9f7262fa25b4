/*
 * Settable Guid Id and nullable ParentId, allowing entries with no parent.
 */
using System;

namespace ralsaLio.Models
{
    public interface IParentChildRelation
    {
        Guid Id { get; set; }
        Guid? ParentId { get; set; }
    }
}
