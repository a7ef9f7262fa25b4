/*
 * Base identity contract: a single settable Guid Id.
 */
using System;

namespace ralsaLio.Models.Interfaces
{
    public interface IEntity
    {
        Guid Id { get; set; }
    }
}
