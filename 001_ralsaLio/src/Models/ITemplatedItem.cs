/*
 * Template reference fields: nullable template Id and type, plus a decimal quantity.
 */
using System;

namespace ralsaLio.Models
{
    public interface ITemplatedItem
    {
        Guid? ItemTemplateId { get; set; }
        int? ItemTemplateType { get; set; }
        decimal Quantity { get; set; }
    }
}
