/*
 * A plain settable company identity used to hold test company data.
 */
namespace Velsara.Common.TestCompanies
{
    public class TestCompany : ICompanyIdentity
    {
        public string PhCustomerId { get; set; }

        public string IC { get; set; }

        public string DIC { get; set; }
    }
}
