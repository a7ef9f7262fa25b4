/*
 * Maps one API error string to a localized message when it equals the not-supported-version
 * constant. Any other value, including null or blank, is returned unchanged.
 */
using ralsaLio.Api.Services;
using ralsaLio.Models;
using ralsaLio.Utils;
using System;

namespace ralsaLio.Api
{
    public static class MphSynchronizationHelper
    {
        public static string GetExtendedApiError(string apiError)
        {
            if (!string.IsNullOrWhiteSpace(apiError) &&
                apiError.Equals(ApiStrings.NotSupportedVersionException))
            {
                return Resources.Strings.NotSupportedVersionMessage;
            }

            return apiError;
        }
    }
}
