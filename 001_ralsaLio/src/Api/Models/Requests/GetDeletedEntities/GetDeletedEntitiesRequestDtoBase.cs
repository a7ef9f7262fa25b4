/*
 * Base for GET requests that return a list of Guids of deleted entities, each carrying an optional
 * ModifiedDate.
 */
using System;
using System.Collections.Generic;
using ServiceStack;

namespace ralsaLio.Api.Models.Requests.GetDeletedEntities
{
    public abstract class GetDeletedEntitiesRequestDtoBase : ModifiedDateRequestDtoBase, IReturn<List<Guid>>, IGet
    {
    }
}
