/*
 * Base for requests that can carry an optional ModifiedDate with its UTC offset.
 */
namespace ralsaLio.Api.Models.Requests
{
    using System;

    public abstract class ModifiedDateRequestDtoBase
    {
        public DateTimeOffset? ModifiedDate { get; set; }
    }
}
