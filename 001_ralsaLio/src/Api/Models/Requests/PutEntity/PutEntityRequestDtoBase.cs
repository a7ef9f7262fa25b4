/*
 * Base for PUT requests that wrap one entity in RequestData and return the same entity type.
 */
namespace ralsaLio.Api.Models.Requests.PutEntity
{
    using System;
    using System.Runtime.Serialization;
    using Interfaces;
    using ServiceStack;

    public abstract class PutEntityRequestDtoBase<TEntityDto> : IReturn<TEntityDto>, IPut, IWrapperRequestDto<TEntityDto>, ICustomExceptionHandlerSupport
    {
        /// <summary>
        /// The only serialized member; the handler and the constant false flag below are ignored by
        /// serialization.
        /// </summary>
        public TEntityDto RequestData { get; set; }

        [IgnoreDataMember]
        public Func<Exception, bool> CustomExceptionHandler { get; set; }

        [IgnoreDataMember]
        public bool DoNotResolveDeviceInstallationGuidIsNotSameAsRalsalioRegisteredDeviceError => false;
    }
}
