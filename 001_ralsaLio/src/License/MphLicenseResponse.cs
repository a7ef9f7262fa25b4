/*
 * Holds a licence answer whose state is derived from its dates.
 */
using System;
using ralsaLio.Api;

namespace ralsaLio.License
{
	public class MphLicenseResponse
	{
		public string CustomerId { get; set; }

		public string IdentificationNumber { get; set; }

		public bool IsValid { get; set; }

		public string Description { get; set; }

		public DateTimeOffset? ValidTo { get; set; }

		public DateTimeOffset? ServerTime { get; set; }

		/// <summary>
		/// No ValidTo means LicenceNotFound; otherwise dates are compared, using local today when
		/// ServerTime is missing: ValidTo on the same day as that reference is still valid, and an
		/// earlier day is expired.
		/// </summary>
		public License.LicenceState LicenceState =>
			!ValidTo.HasValue
			? LicenceState.LicenceNotFound
			: (ValidTo.Value.Date < (ServerTime.HasValue ? ServerTime.GetValueOrDefault().Date : DateTime.Today))
				? LicenceState.LicenceExpired
				: LicenceState.LicenceValid;

		public MphVariantType MphVariant { get; set; }

		public LicenceOriginEnum LicenceOrigin { get; set; }
	}
}
