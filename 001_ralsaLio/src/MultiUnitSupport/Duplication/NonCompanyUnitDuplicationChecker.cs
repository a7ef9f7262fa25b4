/*
 * Looks up an existing company unit by the company's Key and CashBoxName. The lambda that resolves
 * the repository and reads company runs only while checking is active.
 */
using ralsaLio.Models;
using ralsaLio.Providers;
using ralsaLio.Repositories.GlobalDatabase;

namespace ralsaLio.MultiUnitSupport.Duplication
{
    internal class NonCompanyUnitDuplicationChecker : CompanyUnitDuplicationCheckerBase, INonMphCompanyUnitDuplicationChecker
    {
        public void ThrowIfExistsCompanyUnitDuplication(Company company)
        {
            ThrowIfExistsCompanyUnitDuplication(() => ContainerProvider.Resolve<CompanyUnitRepository>().Get(company.Key, company.CashBoxName));
        }
    }
}
