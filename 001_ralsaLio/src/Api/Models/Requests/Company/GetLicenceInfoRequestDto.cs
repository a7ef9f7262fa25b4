/*
 * GET request for the company's licence information, returned as LicenceInfoDto.
 */
namespace ralsaLio.Api.Models.Requests.Company
{
    using System;
    using System.Runtime.Serialization;
    using Interfaces;
    using ServiceStack;

    [Route("/company/getlicenceinfo")]
    public class GetLicenceInfoRequestDto: IReturn<LicenceInfoDto>, IGet, ICustomExceptionHandlerSupport
    {
        /// <summary>
        /// Not serialized; set by the caller for this one request.
        /// </summary>
        [IgnoreDataMember]
        public Func<Exception, bool> CustomExceptionHandler { get; set; }

        /// <summary>
        /// The only request type here that returns true for this flag.
        /// </summary>
        [IgnoreDataMember]
        public bool DoNotResolveDeviceInstallationGuidIsNotSameAsRalsalioRegisteredDeviceError => true;
    }
}
