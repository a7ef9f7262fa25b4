/*
 * Asynchronous removal of one CompanyUnit that completes with a RemoveCompanyResult value.
 */
using ralsaLio.Models.GlobalDatabase.Tables;
using ralsaLio.MultiUnitSupport.Results;
using System.Threading.Tasks;

namespace ralsaLio.MultiUnitSupport
{
    public interface ICompanyUnitRemover
    {
        Task<RemoveCompanyResult> RemoveCompanyUnit(CompanyUnit companyUnit);
    }
}
