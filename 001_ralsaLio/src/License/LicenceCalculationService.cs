/*
 * Counts whole remaining licence days from the active company's validity date or a given one,
 * using the current time unless one is passed; a missing date gives 0.
 */
using System;
using ralsaLio.Utils.Attributes;
using ralsaLio.Utils;
using ralsaLio.License.Services;

namespace ralsaLio.License
{
	[IocRegisterIncludingInterfacesAsSingleton]
	public class LicenceCalculationService : ILicenceCalculationService
    {
        public int GetRemainingLicenceDays() => GetRemainingLicenceDays(CompanyCacheProvider.ActiveCompany.LicenseValidTo);

        public int GetRemainingLicenceDays(DateTimeOffset? licenceValidityDate) => GetRemainingLicenceDays(
            licenceValidityDate: licenceValidityDate,
            currentTime: DateTimeOffset.Now
        );

        public int GetRemainingLicenceDays(DateTimeOffset? licenceValidityDate, DateTimeOffset currentTime)
        {
            if (licenceValidityDate == null)
            {
                return 0;
            }

            // Moving now back one day counts today: ValidTo two days three hours ahead gives 3,
            // ValidTo equal to now gives 1, and negative results become 0.
            return Math.Max((licenceValidityDate.Value - currentTime.AddDays(-1)).Days, 0);
        }
    }
}
