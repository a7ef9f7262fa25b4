/*
 * Adds a void duplication check taking a company Guid and an mph user Guid.
 */
using System;

namespace ralsaLio.MultiUnitSupport.Duplication
{
    public interface IMphCompanyUnitDuplicationChecker : ICompanyUnitDuplicationChecker
    {
        void ThrowIfExistsCompanyUnitDuplication(Guid companyId, Guid mphUserId);
    }
}
