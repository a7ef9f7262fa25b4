/*
 * Looks up an existing company unit by company id and Mph user id. The repository is resolved
 * inside the lambda, so it is only reached while the base checker is active.
 */
using System;
using ralsaLio.Providers;
using ralsaLio.Repositories.GlobalDatabase;

namespace ralsaLio.MultiUnitSupport.Duplication
{
    internal class MphCompanyUnitDuplicationChecker : CompanyUnitDuplicationCheckerBase, IMphCompanyUnitDuplicationChecker
    {
        public void ThrowIfExistsCompanyUnitDuplication(Guid companyId, Guid mphUserId)
        {
            ThrowIfExistsCompanyUnitDuplication(() => ContainerProvider.Resolve<CompanyUnitRepository>().Get(companyId, mphUserId));
        }
    }
}
