/*
 * Stores company units: asynchronous listing, insertion, update and deletion by Guid, plus a
 * synchronous helper that orders any sequence of units into a list.
 */
using ralsaLio.Models.GlobalDatabase.Tables;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace ralsaLio.Services
{
    public interface ICompanyUnitService
    {
        /// <summary>
        /// Every asynchronous member defaults its CancellationToken to default, so callers may
        /// leave it out.
        /// </summary>
        Task<List<CompanyUnit>> GetAll(CancellationToken cancellationToken = default);

        Task<List<CompanyUnit>> GetAllOrderedWithDistinctPickerSelector(CancellationToken cancellationToken = default);

        Task Insert(CompanyUnit companyUnit, CancellationToken cancellationToken = default);

        Task Update(CompanyUnit companyUnit, CancellationToken cancellationToken = default);

        Task Delete(Guid companyUnitId, CancellationToken cancellationToken = default);

        List<CompanyUnit> OrderCompanyUnits(IEnumerable<CompanyUnit> companyUnits);
    }
}
