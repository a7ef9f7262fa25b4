/*
 * Builds the detail screen for one issue slip and keeps its tab page view models in step with the
 * shown document. Each tab view model is created lazily with this instance as its parent and reads
 * the document back through that parent. Assigning Document is the single entry point for new
 * data: it fills the VAT page's stored totals, then asks the header, VAT and synchronization pages
 * to re-raise their derived properties so bound views refresh. InitializeTabPageCollection adds
 * the header, items and VAT pages, in that order; the synchronization page is not added there but
 * is still refreshed by the Document setter.
 */
namespace ralsaLio.ViewModels.DocumentDetails.IssueSlipDetail
{
    using global::Prism.Navigation;
    using ralsaLio.Models.Documents.IssueSlip;
    using ralsaLio.ViewModels.DocumentDetails.IssueSlipDetail.TabPages;

    public class IssueSlipDetailPageViewModel : DocumentDetailPageViewModelBase<IssueSlip, IssueSlipItem>
    {
        #region --- Private Members ---

        private IssueSlip document;

        #endregion --- Private Members ---

        #region --- Public Members ---

        public override IssueSlip Document
        {
            get => this.document;
            set
            {
                // Assigning the same instance again does nothing, so no totals are recomputed and
                // no notifications are raised.
                if (ReferenceEquals(this.document, value))
                {
                    return;
                }

                this.document = value;

                // The totals are only set for a non-null document; assigning null leaves them at
                // their previous values while the other pages still get notified. Example:
                // PriceThird 100 and PriceThirdVat 21 give PriceThirdTotal 121.
                if (this.document != null)
                {
                    this.IssueSlipVatPageViewModel.PriceThirdTotal = this.document.PriceThird + this.document.PriceThirdVat;
                    this.IssueSlipVatPageViewModel.PriceLowTotal = this.document.PriceLow + this.document.PriceLowVat;
                    this.IssueSlipVatPageViewModel.PriceHighTotal = this.document.PriceHigh + this.document.PriceHighVat;
                }

                // The field is already updated, so handlers and child pages that read Document
                // here see the new value.
                this.RaisePropertyChanged(nameof(this.Document));

                this.IssueSlipHeaderPageViewModel.RaisePropertyChangedAfterDocumentSet();

                this.IssueSlipVatPageViewModel.RaisePropertyChangedAfterDocumentSet();
                this.IssueSlipSynchronizationPageViewModel.RaisePropertyChangedAfterDocumentSet();
            }
        }

        private IssueSlipHeaderPageViewModel issueSlipHeaderPageViewModel;
        /// <summary>
        /// Created on first access, which can happen from inside the Document setter, and then
        /// reused; every tab page receives this instance as its parent.
        /// </summary>
        public IssueSlipHeaderPageViewModel IssueSlipHeaderPageViewModel => this.issueSlipHeaderPageViewModel ?? (this.issueSlipHeaderPageViewModel = new IssueSlipHeaderPageViewModel(this));

        private IssueSlipItemsPageViewModel issueSlipItemsPageViewModel;
        public IssueSlipItemsPageViewModel IssueSlipItemsPageViewModel => this.issueSlipItemsPageViewModel ?? (this.issueSlipItemsPageViewModel = new IssueSlipItemsPageViewModel(this));

        private IssueSlipVatPageViewModel issueSlipVatPageViewModel;
        public IssueSlipVatPageViewModel IssueSlipVatPageViewModel => this.issueSlipVatPageViewModel ?? (this.issueSlipVatPageViewModel = new IssueSlipVatPageViewModel(this));

        private IssueSlipSynchronizationPageViewModel issueSlipSynchronizationPageViewModel;
        public IssueSlipSynchronizationPageViewModel IssueSlipSynchronizationPageViewModel => this.issueSlipSynchronizationPageViewModel ?? (this.issueSlipSynchronizationPageViewModel = new IssueSlipSynchronizationPageViewModel(this));

        #endregion --- Public Members ---

        public IssueSlipDetailPageViewModel(INavigationService navigationService)
            : base(navigationService)
        {
        }

        /// <summary>
        /// The order of the Add calls is the order of the tabs in the collection.
        /// </summary>
        public override void InitializeTabPageCollection()
        {
            this.TabPageCollection.Add(this.IssueSlipHeaderPageViewModel);
            this.TabPageCollection.Add(this.IssueSlipItemsPageViewModel);
            this.TabPageCollection.Add(this.IssueSlipVatPageViewModel);
        }
    }
}
