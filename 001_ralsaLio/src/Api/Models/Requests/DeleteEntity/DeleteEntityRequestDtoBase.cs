/*
 * Base for DELETE requests that target one entity by its Guid and return no response body.
 */
namespace ralsaLio.Api.Models.Requests.DeleteEntity
{
    using System;
    using System.Runtime.Serialization;
    using GetEntity;
    using Interfaces;
    using ServiceStack;

    public abstract class DeleteEntityRequestDtoBase : EntityGuidRequestDtoBase, IReturnVoid, IDelete, ICustomExceptionHandlerSupport
    {
        /// <summary>
        /// Not serialized; lets a caller attach its own exception handler to one delete, next to a
        /// constant false flag.
        /// </summary>
        [IgnoreDataMember]
        public Func<Exception, bool> CustomExceptionHandler { get; set; }

        [IgnoreDataMember]
        public bool DoNotResolveDeviceInstallationGuidIsNotSameAsRalsalioRegisteredDeviceError => false;
    }
}
