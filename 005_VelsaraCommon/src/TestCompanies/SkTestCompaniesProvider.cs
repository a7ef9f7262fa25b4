/*
 * Supplies the fixed set of Slovak test company identities that the base provider uses for its
 * membership check.
 */
using System.Collections.Generic;

namespace Velsara.Common.TestCompanies
{
    class SkTestCompaniesProvider : TestCompaniesProvider
    {
        /// <summary>
        /// The expression body builds a new list on every read, so changes to a returned list never
        /// reach later reads.
        /// </summary>
        internal override List<ICompanyIdentity> Companies => new List<ICompanyIdentity>
        {
            new TestCompany
            {
                PhCustomerId = "777777",
                IC = "36255789",
                DIC = "2020765512",
            },
            new TestCompany
            {
                PhCustomerId = "666666",
                IC = "36255984",
                DIC = "1020589636",
            },
        };
    }
}
