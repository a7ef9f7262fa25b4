/*
 * Builds the sale voucher filter page by taking the base page's partial filters and appending a
 * voucher type filter and an EET status filter.
 */
using System.Collections.Generic;
using ralsaLio.Controls.Filters;
using ralsaLio.Utils.Attributes;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Views.DocumentFilters
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	[IocRegisterNavigation]
	public partial class SaleVoucherFilterPage : DocumentFilterPageBase
	{
		public SaleVoucherFilterPage()
		{
			InitializeComponent();
		}

		protected override IEnumerable<PartialFilter> GetPartialFilters()
		{
			// Base filters are yielded first and unchanged, so the two added filters always follow
			// them in the sequence, with Order values 2 and 4.
			foreach (var partialFilter in base.GetPartialFilters())
				yield return partialFilter;

			// SaleVoucherType
			yield return new SaleVoucherTypeFilter { Order = 2 };

			// EetStatus
			yield return new EetStatusFilter { Order = 4 };
		}
	}
}
