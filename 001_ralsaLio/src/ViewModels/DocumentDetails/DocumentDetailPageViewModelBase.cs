/*
 * View model for a document's detail page. On navigation it loads one document by the "documentId"
 * Guid from the repository for its document and item types, then decides whether the VAT summary
 * is shown. A change notification for Document passes the new document to the toolbar provider,
 * which is resolved lazily. Initialization subscribes to document deletion, which navigates back,
 * and to admin-status changes, which refresh ToolbarItems. Finalization drops both subscriptions,
 * while ClearInstance drops only the deletion one.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prism.Events;
using Prism.Navigation;
using Xamarin.Forms;
using ralsaLio.Events;
using ralsaLio.Models;
using ralsaLio.Models.Documents;
using ralsaLio.Models.Interfaces;
using ralsaLio.Navigation;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase.Documents;
using ralsaLio.Services.ActionToolbars;
using ralsaLio.Utils;
using ralsaLio.ViewModels.BaseViewModels;

namespace ralsaLio.ViewModels.DocumentDetails
{
    public abstract class DocumentDetailPageViewModelBase<TDocument, TDocumentItem> : ReadOnlyPageWithTabsViewModelBase
        <ViewModelWithBusyFlagSupportBase>, IClearInstance, IToolbarSupportedViewModel
        where TDocument : DocumentBase<TDocumentItem>, new()
        where TDocumentItem : DocumentItemBase, new()
    {
        private Settings settings;
        private bool isVatRecapitulationVisible;
        private SubscriptionToken documentDeletedSubscriptionToken;
        private SubscriptionToken userIsAdminChangedSubscriptionToken;
        private IDocumentDetailActionToolbarProvider<TDocument, TDocumentItem> toolbarProvider;

        protected DocumentDetailPageViewModelBase(INavigationService navigationService) : base(navigationService)
        {
        }

        /// <summary>
        /// Read from CompanyCacheProvider on first access and cached, so later changes to the
        /// provider's Settings are not seen here.
        /// </summary>
        protected Settings Settings => settings ?? (settings = CompanyCacheProvider.Settings);

        public abstract TDocument Document { get; set; }

        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs args)
        {
            base.OnPropertyChanged(args);

            // Reading ToolbarProvider here resolves and initializes the provider on the first
            // Document change, so the toolbar always holds the current document.
            if(args.PropertyName==nameof(Document))
            {
                ToolbarProvider.SetDocument(Document);
            }
        }

        public List<IClearInstance> ChildClearInstances { get; set; }

        public bool IsVatRecapitulationVisible
        {
            get { return isVatRecapitulationVisible; }
            set
            {
                if (isVatRecapitulationVisible != value)
                {
                    isVatRecapitulationVisible = value;
                    RaisePropertyChanged();
                }
            }
        }

        protected override Task ExecuteInitializeViewModel()
        {
            // OnDocumentDeleted ignores the entity it receives, so any published deletion makes
            // this page navigate back.
            documentDeletedSubscriptionToken = EventSystem.Subscribe<DocumentDeletedEvent, IEntity>(OnDocumentDeleted);
            // PublisherThread runs the handler on whichever thread publishes the event.
            userIsAdminChangedSubscriptionToken = EventSystem.Subscribe<UserIsAdminChangedEvent>(OnUserIsAdminChanged,
                ThreadOption.PublisherThread);

            return Task.CompletedTask;
        }

        protected override Task ExecuteFinalizeViewModel()
        {
            EventSystem.Unsubscribe<DocumentDeletedEvent>(documentDeletedSubscriptionToken);
            EventSystem.Unsubscribe<UserIsAdminChangedEvent>(userIsAdminChangedSubscriptionToken);

            return base.ExecuteFinalizeViewModel();
        }

        private async void OnDocumentDeleted(IEntity entity)
        {
            await NavigationService.NavigateBackAsync();
        }

        private void OnUserIsAdminChanged()
        {
            // Re-raising ToolbarItems makes bindings read it again, which calls
            // GetSupportedToolbarItems for the new admin state.
            RaisePropertyChanged(nameof(ToolbarItems));
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Without "documentId" the Document and the summary flag keep their previous values; a
            // value that is not a boxed Guid throws on the cast.
            if (parameters.ContainsKey("documentId"))
            {
                Document = ContainerProvider
                    .Resolve<IDocumentRepository<TDocument, TDocumentItem>>()
                    .Get((System.Guid)parameters["documentId"]);

                // Must follow the Document assignment because the check reads Document.Items.
                IsVatRecapitulationVisible = GetIsVatRecapitulationVisible();
            }
        }

        /// <summary>
        /// VAT payers always see the summary; non-payers see it only when some item has a rate
        /// other than the zero rate (0); any other payer type hides it.
        /// </summary>
        protected virtual bool GetIsVatRecapitulationVisible()
        {
            if (CompanyCacheProvider.ActiveCompany.PayerType == Constants.PayerType.VatPayer)
                return true;

            // Example: a non-payer document with items rated 0 and 21 shows the summary; with all
            // items at 0 it does not.
            if (CompanyCacheProvider.ActiveCompany.PayerType == Constants.PayerType.NonVatPayer)
                return Document.Items.Any(i => i.VatRate != 0);

            return false;
        }

        public void ClearInstance()
        {
            // Only the deletion subscription is removed here; the admin-change one stays until
            // ExecuteFinalizeViewModel.
            EventSystem.Unsubscribe<DocumentDeletedEvent>(documentDeletedSubscriptionToken);
        }
        public IDocumentDetailActionToolbarProvider<TDocument, TDocumentItem> ToolbarProvider
        {
            get
            {
                if (toolbarProvider == null)
                {
                    // Resolved and given NavigationService once, then reused for every later read.
                    toolbarProvider = ContainerProvider.Resolve<IDocumentDetailActionToolbarProvider<TDocument,TDocumentItem>>();
                    toolbarProvider.Initialize(NavigationService);
                }

                return toolbarProvider;
            }
        }

        public IList<ToolbarItem> ToolbarItems
        {
            // Each read asks the provider again, so the list is rebuilt rather than cached.
            get { return ToolbarProvider.GetSupportedToolbarItems(); }
        }
    }
}
