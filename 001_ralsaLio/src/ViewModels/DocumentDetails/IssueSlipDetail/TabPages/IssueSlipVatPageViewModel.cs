/*
 * Supplies the VAT summary tab of the issue slip detail. The three per-rate totals are stored here
 * and written by the parent's Document setter, which adds each base price to its VAT amount; each
 * setter raises a change notification only when the value actually differs. The overall Price is
 * instead computed from the parent's document on each read, so
 * RaisePropertyChangedAfterDocumentSet only has to announce that one property. The four rate
 * properties are fixed integer values exposed for binding.
 */
namespace ralsaLio.ViewModels.DocumentDetails.IssueSlipDetail.TabPages
{
    using System.Threading.Tasks;
    using ViewModels.BaseViewModels;

    public class IssueSlipVatPageViewModel : ReadOnlyTabPageViewModelBase<IssueSlipDetailPageViewModel>
    {
        #region --- Public Members ---

        public int ZeroVatRate => 0;

        public int HighVatRate => 1;

        public int LowVatRate => 2;

        public int ThirdVatRate => 3;

        private decimal priceThirdTotal;
        /// <summary>
        /// Written by the parent, not computed here; setting an equal value raises nothing.
        /// </summary>
        public decimal PriceThirdTotal
        {
            get => this.priceThirdTotal;
            set
            {
                if (this.priceThirdTotal != value)
                {
                    this.priceThirdTotal = value;

                    this.RaisePropertyChanged(nameof(this.PriceThirdTotal));
                }
            }
        }

        private decimal priceLowTotal;
        public decimal PriceLowTotal
        {
            get => this.priceLowTotal;
            set
            {
                if (this.priceLowTotal != value)
                {
                    this.priceLowTotal = value;

                    this.RaisePropertyChanged(nameof(this.PriceLowTotal));
                }
            }
        }

        private decimal priceHighTotal;
        public decimal PriceHighTotal
        {
            get => this.priceHighTotal;
            set
            {
                if (this.priceHighTotal != value)
                {
                    this.priceHighTotal = value;

                    this.RaisePropertyChanged(nameof(this.PriceHighTotal));
                }
            }
        }

        /// <summary>
        /// Zero while no document is set; otherwise the document price plus its rounding amount,
        /// for example 99.60 plus 0.40 gives 100.00.
        /// </summary>
        public decimal Price => this.ParentViewModel.Document == null
            ? decimal.Zero
            : this.ParentViewModel.Document.Price + this.ParentViewModel.Document.RoundingAmount;
        #endregion --- Public Members ---

        #region --- Constructor ---

        public IssueSlipVatPageViewModel(IssueSlipDetailPageViewModel parentViewModel)
            : base(parentViewModel)
        {
        }

        #endregion --- Constructor ---

        #region --- Override Methods ---

        protected override Task ExecuteInitializeViewModel()
        {
            return Task.CompletedTask;
        }

        #endregion --- Override Methods ---

        #region --- Public Methods ---

        /// <summary>
        /// The stored totals are left out because their own setters already raise notifications
        /// when the parent assigns them.
        /// </summary>
        public void RaisePropertyChangedAfterDocumentSet()
        {
            this.RaisePropertyChanged(nameof(this.Price));
        }
        #endregion --- Public Methods ---
    }
}
