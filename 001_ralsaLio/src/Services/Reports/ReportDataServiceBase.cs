/*
 * Collects report rows for the document types chosen in a filter. LoadData returns an empty list
 * for a null filter; otherwise it does the loading on a thread-pool thread. Issue slip rows are
 * added first, unless a derived class excludes them, then sale voucher rows, each through the
 * derived LoadDataFromRepository for that document type.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ralsaLio.Models.DocumentFilters;
using ralsaLio.Models.Documents;
using ralsaLio.Models.Documents.IssueSlip;
using ralsaLio.Models.Documents.SaleVoucher;
using ralsaLio.Models.GridRows.GridRowEntities;
using ralsaLio.Utils.Attributes;

namespace ralsaLio.Services.Reports
{
	[IocRegisterIncludingInterfacesAsSingleton]
	public abstract class ReportDataServiceBase<TGridRowEntity> : IReportDataService<TGridRowEntity>
		where TGridRowEntity : IReportGridRowEntity
	{
		protected abstract IEnumerable<TGridRowEntity>
			LoadDataFromRepository<TDocument, TDocumentItem>(ReportsFilter reportsFilter)
			where TDocument : DocumentBase<TDocumentItem>
			where TDocumentItem : DocumentItemBase, new();

		protected virtual bool DoNotIncludeIssueSlips => false;

		public async Task<List<TGridRowEntity>> LoadData(ReportsFilter reportsFilter)
		{
			var gridRowEntities = new List<TGridRowEntity>();

			if (reportsFilter is null)
			{
				return gridRowEntities;
			}

			await Task.Run(
				() =>
				{
					// Both flags may be set, giving one list with issue slips before sale
					// vouchers; with neither set the list stays empty.
					if (reportsFilter.IsIssueSlip && !DoNotIncludeIssueSlips)
					{
						gridRowEntities.AddRange(LoadDataFromRepository<IssueSlip, IssueSlipItem>(reportsFilter));
					}

					if (reportsFilter.IsSaleVoucherType)
					{
						gridRowEntities.AddRange(LoadDataFromRepository<Document, DocumentItem>(reportsFilter));
					}
				});

			return gridRowEntities;
		}
	}
}
