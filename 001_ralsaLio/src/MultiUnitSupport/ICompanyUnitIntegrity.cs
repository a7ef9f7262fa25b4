/*
 * Checks one CompanyUnit asynchronously and reports through a CompanyUnitIntegrityCheckResult
 * rather than a plain bool.
 */
using ralsaLio.Models.GlobalDatabase.Tables;
using ralsaLio.MultiUnitSupport.Results;
using System.Threading.Tasks;

namespace ralsaLio.MultiUnitSupport
{
    public interface ICompanyUnitIntegrity
    {
        Task<CompanyUnitIntegrityCheckResult> Check(CompanyUnit companyUnit);
    }
}
