/*
 * Optional order reference: a nullable order date and an order number string.
 */
using System;

namespace ralsaLio.Models.Interfaces
{
    public interface IOrderDateOrderNumberSupport
    {
        DateTimeOffset? DateOrder { get; set; }
        string NumberOrder { get; set; }
    }
}
