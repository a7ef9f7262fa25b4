/*
 * Loads report rows for the requested document type from its history through the generic document
 * repository. The base class calls it once for each document type selected in the filter.
 */
using System.Collections.Generic;
using ralsaLio.Models.DocumentFilters;
using ralsaLio.Models.GridRows.GridRowEntities;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase.Documents;

namespace ralsaLio.Services.Reports
{
	public class DocumentsReportDataService : ReportDataServiceBase<DocumentReportGridRowEntity>
	{
		protected override IEnumerable<DocumentReportGridRowEntity> LoadDataFromRepository<TDocument, TDocumentItem>(
			ReportsFilter reportsFilter)
		{
			return ContainerProvider.Resolve<IDocumentRepository<TDocument, TDocumentItem>>().GetHistoryDocuments(reportsFilter);
		}
	}
}
