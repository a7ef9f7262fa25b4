/*
 * Decides whether an identity belongs to a subclass's test company list.
 */
using System.Collections.Generic;
using System.Linq;

namespace Velsara.Common.TestCompanies
{
    abstract class TestCompaniesProvider : ITestCompaniesProvider
    {
        internal abstract List<ICompanyIdentity> Companies { get; }

        public bool IsTestCompany(ICompanyIdentity testCompany)
        {
            // A null argument or an empty list gives false.
            return Companies.Any(x => x.AreCompanyIdentitiesEqual(testCompany));
        }
    }
}
