/*
 * Bit flags for business partner validation failures; None means that no bit is set.
 */
using System;

namespace ralsaLio.Constants
{
    [Flags]
    public enum BusinessPartnerInvalidValue
    {
        None = 0,
        CompanyNameAndNameNullOrEmpty = 1 << 0,
        CityNullOrEmpty = 1 << 1,
    }
}
