using ralsaLio.Api.Models.Requests.Interfaces;
using ServiceStack;
using System;
using System.Runtime.Serialization;

namespace ralsaLio.Api.Models.Requests.Account
{
    /// <summary>
    /// Posts a two-factor code request for the given provider and returns a string; the handler is
    /// excluded from serialization, so it never reaches the server.
    /// </summary>
    [Route("/account/sendcode")]
    public class SendTwoFactorCodeRequestDto : IReturn<string>, IPost, ICustomExceptionHandlerSupport
    {
        /// <summary> Gets or sets provider. </summary>
        public string Provider { get; set; }

        /// <summary> Gets or sets custom exception handler. </summary>
        [IgnoreDataMember]
        public Func<Exception, bool> CustomExceptionHandler { get; set; }

        /// <summary> Gets or sets <see cref="bool"/> Determines whether custom error ralsaLio.DeviceInstallationGuidIsNotSameAsRalsalioRegisteredDevice should be resolved or not. </summary>
        [IgnoreDataMember]
        public bool DoNotResolveDeviceInstallationGuidIsNotSameAsRalsalioRegisteredDeviceError => false;
    }
}
