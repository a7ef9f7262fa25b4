/*
 * Base for requests that address a single entity by its Guid.
 */
using System;

namespace ralsaLio.Api.Models.Requests
{
    public abstract class EntityGuidRequestDtoBase
    {
        public Guid Guid { get; set; }
    }
}
