/*
 * Adds a void duplication check that takes a whole Company object instead of Ids.
 */
using ralsaLio.Models;

namespace ralsaLio.MultiUnitSupport.Duplication
{
    public interface INonMphCompanyUnitDuplicationChecker : ICompanyUnitDuplicationChecker
    {
        void ThrowIfExistsCompanyUnitDuplication(Company company);
    }
}
