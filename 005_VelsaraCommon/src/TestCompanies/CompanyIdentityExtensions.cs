/*
 * Provides an equality check between two company identities based on their customer id, DIC and IC
 * values.
 */
using System;

namespace Velsara.Common.TestCompanies
{
    static class CompanyIdentityExtensions
    {
        internal static bool AreCompanyIdentitiesEqual(this ICompanyIdentity companyIdentity, ICompanyIdentity otherCompanyIdentity)
        {
            if (otherCompanyIdentity is null)
            {
                return false;
            }

            // The comparison is ordinal, so it is case-sensitive, and two null strings count as
            // equal. All three fields must match for the identities to be equal.
            if (!string.Equals(otherCompanyIdentity.PhCustomerId, companyIdentity.PhCustomerId, StringComparison.Ordinal))
            {
                return false;
            }

            if (!string.Equals(otherCompanyIdentity.DIC, companyIdentity.DIC, StringComparison.Ordinal))
            {
                return false;
            }

            if (!string.Equals(otherCompanyIdentity.IC, companyIdentity.IC, StringComparison.Ordinal))
            {
                return false;
            }

            return true;
        }
    }
}
