/*
 * Three overloads returning remaining licence days as an int, optionally from a nullable validity
 * date and an explicit current time.
 */
using System;

namespace ralsaLio.License.Services
{
    public interface ILicenceCalculationService
    {
        int GetRemainingLicenceDays();
        int GetRemainingLicenceDays(DateTimeOffset? licenceValidityDate);
        int GetRemainingLicenceDays(DateTimeOffset? licenceValidityDate, DateTimeOffset currentTime);
    }
}
