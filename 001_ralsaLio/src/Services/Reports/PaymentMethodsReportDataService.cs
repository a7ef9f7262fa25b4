/*
 * Loads payment method report rows from sale voucher history only. Issue slips are excluded, so
 * the base calls this at most once per load, and the type arguments are not used.
 */
using System.Collections.Generic;
using ralsaLio.Models.DocumentFilters;
using ralsaLio.Models.GridRows.GridRowEntities;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase.Documents;

namespace ralsaLio.Services.Reports
{
	public class PaymentMethodsReportDataService : ReportDataServiceBase<PaymentReportGridRowEntity>
	{
		protected override bool DoNotIncludeIssueSlips => true;

		protected override IEnumerable<PaymentReportGridRowEntity> LoadDataFromRepository<TDocument, TDocumentItem>(
			ReportsFilter reportsFilter)
		{
			return ContainerProvider.Resolve<SaleVoucherRepository>().GetHistoryPaymentMethods(reportsFilter);
		}
	}
}
