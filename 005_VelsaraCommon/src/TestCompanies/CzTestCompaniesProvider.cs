/*
 * Supplies the fixed set of Czech test company identities that the base provider uses for its
 * membership check.
 */
using System.Collections.Generic;

namespace Velsara.Common.TestCompanies
{
    class CzTestCompaniesProvider : TestCompaniesProvider
    {
        /// <summary>
        /// The expression body builds a new list on every read, so changes to a returned list never
        /// reach later reads.
        /// </summary>
        internal override List<ICompanyIdentity> Companies => new List<ICompanyIdentity>
        {
            new TestCompany
            {
                PhCustomerId = "999999",
                IC = "12345678",
                DIC = "CZ00000019",
            },
            new TestCompany
            {
                PhCustomerId = "888888",
                IC = "98765432",
                DIC = "CZ1212121218",
            },
        };
    }
}
