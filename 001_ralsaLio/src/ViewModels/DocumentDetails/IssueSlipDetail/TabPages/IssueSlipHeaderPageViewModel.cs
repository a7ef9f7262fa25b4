/*
 * Supplies the header tab of the issue slip detail with values looked up from the parent's current
 * document. Both derived values are computed on each read: the payment method comes from a
 * container-resolved PaymentMethodService, and the operation code from a container-resolved
 * OperationRepository keyed by the document's Operation id. They are not cached, so the parent
 * calls RaisePropertyChangedAfterDocumentSet after a new document is assigned to make bindings
 * read them again.
 */
namespace ralsaLio.ViewModels.DocumentDetails.IssueSlipDetail.TabPages
{
    using System.Threading.Tasks;
    using Constants;
    using Models;
    using ralsaLio.Providers;
    using ralsaLio.Repositories.CompanyDatabase;
    using ralsaLio.Services;
    using ViewModels.BaseViewModels;

    public class IssueSlipHeaderPageViewModel : ReadOnlyTabPageViewModelBase<IssueSlipDetailPageViewModel>
    {
        #region --- Public Members ---

        /// <summary>
        /// Returns null while no document is set, so the service is only resolved and queried for a
        /// real document.
        /// </summary>
        public PaymentMethod DocumentPaymentOnHeaderPage => this.ParentViewModel.Document == null ? null : ContainerProvider.Resolve<PaymentMethodService>().GetByPaymentIdentifier(this.ParentViewModel.Document);

        public string OperationCode => this.GetOperationCode(this.ParentViewModel.Document?.Operation);

        /// <summary>
        /// Reading this calls OperationCode again, which repeats the repository lookup; a null or
        /// empty code hides the operation.
        /// </summary>
        public bool IsOperationVisible => !string.IsNullOrEmpty(this.OperationCode);

        #endregion --- Public Members ---

        #region --- Constructor ---

        public IssueSlipHeaderPageViewModel(IssueSlipDetailPageViewModel parentViewModel)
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

        public void RaisePropertyChangedAfterDocumentSet()
        {
            this.RaisePropertyChanged(nameof(this.OperationCode));
            this.RaisePropertyChanged(nameof(this.IsOperationVisible));
            this.RaisePropertyChanged(nameof(this.DocumentPaymentOnHeaderPage));
        }

        #endregion --- Public Methods ---

        #region --- Private Helpers ---

        /// <summary>
        /// A missing document or a document without an Operation id both arrive here as null and
        /// yield null without touching the repository.
        /// </summary>
        private string GetOperationCode(int? operationPhId)
        {
            if (!operationPhId.HasValue)
            {
                return null;
            }

            return ContainerProvider.Resolve<OperationRepository>().GetOperationCodeByPhId(operationPhId.Value);
        }
        #endregion --- Private Helpers ---
    }
}
