/*
 * Decides whether a company, given by its identifiers, counts as a test company.
 */
namespace Velsara.Common.TestCompanies
{
    public interface ITestCompaniesProvider
    {
        bool IsTestCompany(ICompanyIdentity testCompany);
    }
}
