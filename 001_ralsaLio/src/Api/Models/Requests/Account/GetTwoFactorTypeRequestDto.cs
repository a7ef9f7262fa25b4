/*
 * GET request for the account's two-factor type, answered with an AccountTwoFactorTypeDto.
 */
namespace ralsaLio.Api.Models.Requests.Account
{
    using System;
    using System.Runtime.Serialization;
    using Interfaces;
    using ServiceStack;

    [Route("/account/twofactortype")]
    public class GetTwoFactorTypeRequestDto : IReturn<AccountTwoFactorTypeDto>, IGet, ICustomExceptionHandlerSupport
    {
        /// <summary>
        /// Handler set by the caller for this one request; IgnoreDataMember keeps it out of the
        /// serialized request.
        /// </summary>
        [IgnoreDataMember]
        public Func<Exception, bool> CustomExceptionHandler { get; set; }

        /// <summary>
        /// Constant false, and likewise never serialized.
        /// </summary>
        [IgnoreDataMember]
        public bool DoNotResolveDeviceInstallationGuidIsNotSameAsRalsalioRegisteredDeviceError => false;
    }
}
