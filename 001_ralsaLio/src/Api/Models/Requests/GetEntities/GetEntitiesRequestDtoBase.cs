/*
 * Base for GET requests returning a list of one entity type, paged by Take and Skip and carrying
 * an optional ModifiedDate.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ralsaLio.Api.Models.Requests.Interfaces;
using ServiceStack;
using System;

namespace ralsaLio.Api.Models.Requests.GetEntities
{
    /// <summary>
    /// TEntity must implement IEntityDto; the exception handler and the constant false flag are
    /// both excluded from serialization.
    /// </summary>
    public abstract class GetEntitiesRequestDtoBase<TEntity> : TakeSkipRequestDtoBase, IReturn<IEnumerable<TEntity>>, IGet, ICustomExceptionHandlerSupport where TEntity : IEntityDto
    {
        [IgnoreDataMember]
        public Func<Exception, bool> CustomExceptionHandler { get; set; }

        [IgnoreDataMember]
        public bool DoNotResolveDeviceInstallationGuidIsNotSameAsRalsalioRegisteredDeviceError => false;
    }
}
