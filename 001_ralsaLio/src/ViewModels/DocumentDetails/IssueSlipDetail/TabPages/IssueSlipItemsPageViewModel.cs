/*
 * Drives the items tab, where tapping an item opens its detail and a close command hides it again.
 * SelectedDocumentItem is the single piece of state: the show command stores the tapped item
 * there, the close command clears it to null, and the edit-mode flag and quantity text are both
 * derived from it. Its setter raises change notifications for all three dependent properties, so
 * the detail panel opens, closes and shows its quantity in one step. Nothing here depends on the
 * parent's Document being reassigned, so this page has no refresh method.
 */
namespace ralsaLio.ViewModels.DocumentDetails.IssueSlipDetail.TabPages
{
    using System.Threading.Tasks;
    using ralsaLio.Models.Documents.IssueSlip;
    using ralsaLio.ViewModels.BaseViewModels;
    using Prism.Commands;

    public class IssueSlipItemsPageViewModel : ReadOnlyTabPageViewModelBase<IssueSlipDetailPageViewModel>
    {
        #region --- Public Members ---

        /// <summary>
        /// True whenever an item is selected; it is what opens the item detail in the view.
        /// </summary>
        public bool IsDocumentItemInEditMode => this.SelectedDocumentItem != null;

        private IssueSlipItem selectedDocumentItem;
        public IssueSlipItem SelectedDocumentItem
        {
            get => this.selectedDocumentItem;
            // No equality check, so selecting the same item again still raises all three
            // notifications.
            set
            {
                this.selectedDocumentItem = value;
                this.RaisePropertyChanged(nameof(this.SelectedDocumentItem));
                this.RaisePropertyChanged(nameof(this.IsDocumentItemInEditMode));
                this.RaisePropertyChanged(nameof(this.DocumentItemQuantity));
            }
        }

        /// <summary>
        /// Empty text while nothing is selected; otherwise the quantity formatted with the general
        /// format specifier in the current culture.
        /// </summary>
        public string DocumentItemQuantity => this.SelectedDocumentItem == null
            ? string.Empty
            : $"{this.SelectedDocumentItem.Quantity:G}";

        private DelegateCommand<IssueSlipItem> showItemDetailCommand;
        /// <summary>
        /// Created once on first access; the command parameter is the item passed from the view,
        /// and a null parameter clears the selection just like the close command.
        /// </summary>
        public DelegateCommand<IssueSlipItem> ShowItemDetailCommand =>
            this.showItemDetailCommand ?? (this.showItemDetailCommand = new DelegateCommand<IssueSlipItem>(this.ShowDocumentItemDetail));

        private DelegateCommand closeDocumentItemDetailCommand;
        public DelegateCommand CloseDocumentItemDetailCommand =>
            this.closeDocumentItemDetailCommand ?? (this.closeDocumentItemDetailCommand = new DelegateCommand(this.HideDetail));

        #endregion --- Public Members ---

        #region --- Constructor ---

        public IssueSlipItemsPageViewModel(IssueSlipDetailPageViewModel parentViewModel)
            : base(parentViewModel)
        {
        }

        #endregion --- Constructor ---

        #region --- Private Helpers ---

        private void ShowDocumentItemDetail(IssueSlipItem documentItem)
        {
            this.SelectedDocumentItem = documentItem;
        }

        private void HideDetail()
        {
            this.SelectedDocumentItem = null;
        }

        #endregion --- Private Helpers ---

        #region --- Override Methods ---

        protected override Task ExecuteInitializeViewModel()
        {
            return Task.CompletedTask;
        }

        #endregion --- Override Methods ---
    }
}
