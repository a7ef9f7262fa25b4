using System;

namespace ralsaLio.License.LicenceResult
{
    /// <summary>
    /// Class containing result of internal licence check.
    /// </summary>
    /// <seealso cref="ralsaLio.License.LicenceResult.LicenceResultBase" />
    public class InternalLicenceResult : LicenceResultBase
    {
        #region Properties - Public

        /// <summary>
        /// Gets or sets the version of app required by server.
        /// </summary>
        /// <value>
        /// The required application version.
        /// </value>
        public Version RequiredAppVersion { get; set; }

        #endregion
    }
}
