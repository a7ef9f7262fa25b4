/*
 * Base for GET requests that return one entity of type TEntityDto, chosen by its Guid.
 */
namespace ralsaLio.Api.Models.Requests.GetEntity
{
    using System;
    using System.Runtime.Serialization;
    using Interfaces;
    using ServiceStack;

    public abstract class GetEntityRequestDtoBase<TEntityDto> : EntityGuidRequestDtoBase, IReturn<TEntityDto>, IGet, ICustomExceptionHandlerSupport
    {
        /// <summary>
        /// Not serialized; a handler the caller sets per request, alongside a constant false flag.
        /// </summary>
        [IgnoreDataMember]
        public Func<Exception, bool> CustomExceptionHandler { get; set; }

        [IgnoreDataMember]
        public bool DoNotResolveDeviceInstallationGuidIsNotSameAsRalsalioRegisteredDeviceError => false;
    }
}
