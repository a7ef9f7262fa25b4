/*
 * Documents report tab: the shared report tab logic over DocumentReportGridRowEntity rows, plus a
 * command that opens the detail page for a document row.
 */
using Prism.Commands;
using Prism.Navigation;
using Velsara.Common.Constants.Enums;
using ralsaLio.Exceptions;
using ralsaLio.Models;
using ralsaLio.Models.GridRowGroups.DataContainers;
using ralsaLio.Models.GridRows;
using ralsaLio.Models.GridRows.GridRowEntities;
using ralsaLio.Navigation;
using ralsaLio.ViewModels.Attributes;
using ralsaLio.Views.Reports.Tabs;

namespace ralsaLio.ViewModels.Reports.Tabs
{
    [BindViewModelToView(typeof(DocumentsReportPage))]
    public class DocumentsReportTabPageViewModel : ReportTabPageViewModelBase<DocumentReportGridRowEntity,
        GridRowGroupsDataContainer<DocumentReportGridRowEntity>>
    {
        public DocumentsReportTabPageViewModel(ReportsPageViewModel parentViewModel)
            : base(parentViewModel)
        {
        }

        public async void ShowDetail(DocumentGridRow documentGridRow)
        {
            // Vse, Pove and Dpob rows open SaleVoucherDetailPage, and Pki rows open
            // IssueSlipDetailPage. Any other type throws EnumValueNotImplementedException before
            // any navigation happens.
            var navigationPageName = documentGridRow.DocumentType switch
            {
                DocumentTypeEnum.Vse => "SaleVoucherDetailPage",
                DocumentTypeEnum.Pki => "IssueSlipDetailPage",
                DocumentTypeEnum.Pove => "SaleVoucherDetailPage",
                DocumentTypeEnum.Dpob => "SaleVoucherDetailPage",
                _ => throw new EnumValueNotImplementedException<DocumentTypeEnum>(documentGridRow.DocumentType)
            };

            // The detail page receives the row's Id under the "documentId" key.
            var navigationParameters = new NavigationParameters { { "documentId", documentGridRow.Id } };

            // Navigation goes through the parent page's navigation service.
            await ParentViewModel.NavigationService
                                 .NavigateToAsync(navigationPageName, navigationParameters);
        }

        private DelegateCommand<DocumentGridRow> showDocumentDeail;

        /// <summary>
        /// Created on first read with no CanExecute delegate, so it stays enabled even while the
        /// tab is busy.
        /// </summary>
        public DelegateCommand<DocumentGridRow> ShowDocumentDeail
            => showDocumentDeail ??= new DelegateCommand<DocumentGridRow>(ShowDetail);
    }
}
