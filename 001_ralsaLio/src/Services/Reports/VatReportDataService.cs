/*
 * Loads VAT report rows for the requested document type from its history through the generic
 * document repository, once for each selected document type.
 */
using System.Collections.Generic;
using ralsaLio.Models.DocumentFilters;
using ralsaLio.Models.GridRows.GridRowEntities;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase.Documents;

namespace ralsaLio.Services.Reports
{
	public class VatReportDataService : ReportDataServiceBase<VatReportGridRowEntity>
	{
		protected override IEnumerable<VatReportGridRowEntity> LoadDataFromRepository<TDocument, TDocumentItem>(
			ReportsFilter reportsFilter)
		{
			return ContainerProvider.Resolve<IDocumentRepository<TDocument, TDocumentItem>>().GetHistoryVatDocuments(reportsFilter);
		}
	}
}
