/*
 * Filter page for reports covering sale vouchers (Document) and issue slips together, so the
 * amount bounds span both repositories.
 */
using ralsaLio.Repositories.CompanyDatabase.Documents;
using Prism.Navigation;
using System;
using ralsaLio.Models.Documents.IssueSlip;
using ralsaLio.Models.Documents.SaleVoucher;
using ralsaLio.Models.DocumentFilters;
using ralsaLio.Providers;
using ralsaLio.Resources;

namespace ralsaLio.ViewModels.DocumentFilters
{
    public class ReportsFilterPageViewModel : FilterPageViewModelBase<ReportsFilter>
    {
        protected override string DocumentsTitleName => Strings.Documents.ToLower();

        public ReportsFilterPageViewModel(INavigationService navigationService) : base(navigationService)
        {
        }

        protected override decimal? GetMinTotalPrice()
        {
            // Null means that repository gave no value. Examples: sale voucher null and issue slip
            // 3 gives 3; 7 and 3 gives 3; 7 and null gives 7. Both null returns null, which makes
            // the base disable the amount fields.
            var saleVoucherMin = ContainerProvider.Resolve<
                IDocumentRepository<Document, DocumentItem>>()
                .GetMinTotalPrice();

            var issueSlipMin = ContainerProvider.Resolve<
                IDocumentRepository<IssueSlip, IssueSlipItem>>()
                .GetMinTotalPrice();

            if (saleVoucherMin == null)
                return issueSlipMin;

            if (issueSlipMin != null)
                return Math.Min(saleVoucherMin.Value, issueSlipMin.Value);

            return saleVoucherMin.Value;
        }

        protected override decimal? GetMaxTotalPrice()
        {
            // Same merging as GetMinTotalPrice but with Math.Max: 7 and 3 gives 7, null and 3
            // gives 3, and both null gives null.
            var saleVoucherMax = ContainerProvider.Resolve<
                    IDocumentRepository<Document, DocumentItem>>()
                .GetMaxTotalPrice();

            var issueSlipMax = ContainerProvider.Resolve<
                    IDocumentRepository<IssueSlip, IssueSlipItem>>()
                .GetMaxTotalPrice();

            if (saleVoucherMax == null)
                return issueSlipMax;

            if (issueSlipMax != null)
                return Math.Max(saleVoucherMax.Value, issueSlipMax.Value);

            return saleVoucherMax.Value;
        }
    }
}
