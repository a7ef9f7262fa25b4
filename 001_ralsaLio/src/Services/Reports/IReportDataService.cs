/*
 * Loads report grid-row entities for a reports filter, generic over the row entity type.
 */
using ralsaLio.Models.DocumentFilters;
using ralsaLio.Models.GridRows.GridRowEntities;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ralsaLio.Services.Reports
{
    public interface IReportDataService<TGridRowEntity>
        where TGridRowEntity : IReportGridRowEntity
    {
        Task<List<TGridRowEntity>> LoadData(ReportsFilter reportsFilter);
    }
}
