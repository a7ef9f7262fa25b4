using ralsaLio.Api;

namespace ralsaLio.License.LicenceResult
{
    /// <summary>
    /// Class containing result of MPH licence check.
    /// </summary>
    /// <seealso cref="ralsaLio.License.LicenceResult.LicenceResultBase" />
    public class MphLicenceResult : LicenceResultBase
    {
        /// <summary>
        /// Gets or sets the Mph licence variant.
        /// </summary>
        /// <value>
        /// The mph variant.
        /// </value>
        public MphVariantType MphVariant { get; set; }

        /// <summary>
        /// Gets or sets the origin of licence.
        /// </summary>
        /// <value>
        /// The licence origin.
        /// </value>
        public LicenceOriginEnum LicenceOrigin { get; set; }
    }
}
