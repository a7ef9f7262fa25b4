/*
 * GET request that checks the current device's assignment to the company and returns the check
 * result.
 */
namespace ralsaLio.Api.Models.Requests.Company
{
    using System;
    using System.Runtime.Serialization;
    using Interfaces;
    using ServiceStack;

    [Route("/company/checkcurrentdeviceassignment")]
    public class GetCurrentAssignedDeviceRequestDto : IReturn<CurrentDeviceAssignmentCheckResultDto>, IGet, ICustomExceptionHandlerSupport
    {
        /// <summary>
        /// Not serialized; the caller may attach its own exception handler per request.
        /// </summary>
        [IgnoreDataMember]
        public Func<Exception, bool> CustomExceptionHandler { get; set; }

        /// <summary>
        /// Get-only with no initializer or constructor, so it always reads false; not serialized.
        /// </summary>
        [IgnoreDataMember]
        public bool DoNotResolveDeviceInstallationGuidIsNotSameAsRalsalioRegisteredDeviceError { get; }
    }
}
