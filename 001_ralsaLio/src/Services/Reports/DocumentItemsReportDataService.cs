/*
 * Supplies the item rows for document reports by resolving the document repository for the given
 * document and item types and returning its history items that match the reports filter.
 */
namespace ralsaLio.Services.Reports;

using System.Collections.Generic;
using Models.DocumentFilters;
using Models.Documents;
using Models.GridRows.GridRowEntities;
using Providers;
using Repositories.CompanyDatabase.Documents;

public class DocumentItemsReportDataService : ReportDataServiceBase<ItemReportGridRowEntity>
{
    protected override IEnumerable<ItemReportGridRowEntity> LoadDataFromRepository<TDocument, TDocumentItem>(ReportsFilter reportsFilter)
    {
        return ContainerProvider.Resolve<IDocumentRepository<TDocument, TDocumentItem>>().GetHistoryDocumentItems(reportsFilter);
    }
}
