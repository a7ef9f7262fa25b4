using ralsaLio.Api.Models.Requests.Interfaces;
using Newtonsoft.Json;
using ServiceStack;
using System;
using System.Runtime.Serialization;

namespace ralsaLio.Api.Models.Requests.Account
{
    /// <summary>
    /// Base for login-style requests; RememberMe is sent as the caller sets it (false by
    /// default), and the get-only device flag never skips the device-mismatch resolution.
    /// </summary>
    public abstract class LoginRequestDtoBase : ICustomExceptionHandlerSupport
    {
        /// <summary>
        /// Gets or sets bool that determines whether login request is for temporal login request of special scanner worker.
        /// </summary>
        [JsonProperty]
        public bool RememberMe { get; set; } = false;

        /// <summary> Gets or sets custom exception handler. </summary>
        [IgnoreDataMember]
        public Func<Exception, bool> CustomExceptionHandler { get; set; }

        /// <summary> Gets or sets <see cref="bool" />. Determines whether custom error ralsaLio.DeviceInstallationGuidIsNotSameAsRalsalioRegisteredDevice should be resolved or not. </summary>
        public bool DoNotResolveDeviceInstallationGuidIsNotSameAsRalsalioRegisteredDeviceError { get; } = false;
    }
}
