/*
 * Shows the outcome of a document synchronization. OnNavigatedTo reads the result details, the
 * not-included count and two result texts from navigation parameters, and computed properties turn
 * them into totals and link visibility for sale vouchers and issue slips. The computed properties
 * have no backing fields, so each setter raises the names of the properties that depend on it.
 * Link visibility also depends on the company setting AgendaHistorySecured; a
 * UserIsAdminChangedEvent subscription, made in initialize and removed in finalize, raises those
 * flags again. Commands go back, go back asking for synchronization settings, or open
 * DocumentsPage on a list tab with a predefined filter.
 */
using ralsaLio.Constants.Xml;
using ralsaLio.Events;
using ralsaLio.Models.DocumentFilters;
using ralsaLio.Navigation;
using ralsaLio.Providers;
using ralsaLio.Utils;
using ralsaLio.ViewModels.BaseViewModels;
using ralsaLio.Xml;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IViewModelWithNavigationService = ralsaLio.ViewModels.Interfaces.IViewModelWithNavigationService;
namespace ralsaLio.ViewModels
{
    public class SynchronizationResultPageViewModel : ViewModelBase, IViewModelWithNavigationService
    {
        private string syncResult;
        public INavigationService NavigationService { get; }

        /// <summary>
        /// Kept from the subscription in ExecuteInitializeViewModel so ExecuteFinalizeViewModel can
        /// unsubscribe the same handler.
        /// </summary>
        private SubscriptionToken UserIsAdminChangedToken { get; set; }

        /// <summary>
        /// Text vysledku synchronizace.
        /// </summary>
        public string SyncResult
        {
            get => syncResult;
            set
            {
                // Raises only on a real change; the value comes straight from the "SyncResult"
                // navigation parameter.
                if( syncResult != value )
                {
                    syncResult = value;
                    RaisePropertyChanged();
                }
            }
        }

        private string syncResult2;

        /// <summary>
        /// Text vysledku synchronizace.
        /// </summary>
        public string SyncResult2
        {
            get => syncResult2;
            set
            {
                if( syncResult2 != value )
                {
                    syncResult2 = value;
                    RaisePropertyChanged();
                }
            }
        }

        private SynchronizationResultDetail saleVoucherSynchronizationResultDetail;

        /// <summary>
        /// Synchronizační výsledek pro Prodejky.
        /// </summary>
        public SynchronizationResultDetail SaleVoucherSynchronizationResultDetail
        {
            get => saleVoucherSynchronizationResultDetail;
            set
            {
                // There is no equality check, so every assignment, even of the same value, raises
                // this property and each property computed from the sale voucher detail.
                saleVoucherSynchronizationResultDetail = value;
                RaisePropertyChanged();
                RaisePropertyChanged( nameof( IsSuccessfullyWithWarningSynchronizedSaleVouchersLinkVisible ) );
                RaisePropertyChanged( nameof( IsUnsuccessfullySynchronizedSaleVouchersLinkVisible ) );
                RaisePropertyChanged( nameof( SaleVouchersCount ) );
                RaisePropertyChanged( nameof( UnsuccessfullySynchronizedSaleVouchersCount ) );
                RaisePropertyChanged( nameof( IsDocumentsSynchronizationResultDetailVisible ) );
            }
        }

        /// <summary>
        /// Celkový počet prodejek. Synchronizovaných + chybějících.
        /// </summary>
        public int SaleVouchersCount => ( SaleVoucherSynchronizationResultDetail?.SynchronizedTotalCount??0 ) + NotIncludedDocumentsCount;

        /// <summary>
        /// True when a sale voucher detail exists and SaleVouchersCount is positive (synchronized
        /// total plus not-included count, e.g. 10 + 2 = 12), or when any issue slips were
        /// synchronized. With no sale voucher detail, 2 not-included documents and 0 issue slips,
        /// it stays false.
        /// </summary>
        public bool IsDocumentsSynchronizationResultDetailVisible
        {
            get
            {
                return ( this.SaleVoucherSynchronizationResultDetail != null && this.SaleVouchersCount > 0 )
                       || ( ( this.IssueSlipSynchronizationResultDetail?.SynchronizedTotalCount ?? 0 ) > 0 );
            }
        }

        /// <summary>
        /// Počet neúspěšně synchronizovaných prodejek
        /// </summary>
        public int UnsuccessfullySynchronizedSaleVouchersCount => ( SaleVoucherSynchronizationResultDetail?.SynchronizedWithErrorCount ?? 0 ) + NotIncludedDocumentsCount;


        /// <summary>
        /// Counts documents left out of the synchronization. It is added to both the sale voucher
        /// total and the unsuccessful count, so with 3 errors and 2 not included the unsuccessful
        /// count is 5.
        /// </summary>
        private int notIncludedDocumentsCount;
        public int NotIncludedDocumentsCount
        {
            get => notIncludedDocumentsCount;

            set
            {
                // Only a real change raises notifications, and only for the five properties
                // computed from this count.
                if( notIncludedDocumentsCount != value )
                {
                    notIncludedDocumentsCount = value;
                    RaisePropertyChanged( nameof( this.SaleVouchersCount ) );
                    RaisePropertyChanged( nameof( this.UnsuccessfullySynchronizedSaleVouchersCount ) );
                    RaisePropertyChanged( nameof( this.IsUnsuccessfullySynchronizedSaleVouchersLinkVisible ) );
                    RaisePropertyChanged( nameof( this.IsNotIncludedWarningVisible ) );
                    RaisePropertyChanged( nameof( this.IsDocumentsSynchronizationResultDetailVisible ) );
                }
            }
        }

        /// <summary>
        /// Both conditions must hold: the company settings exist with AgendaHistorySecured true,
        /// and at least one sale voucher was synchronized with a warning.
        /// </summary>
        public bool IsSuccessfullyWithWarningSynchronizedSaleVouchersLinkVisible =>
            ( CompanyCacheProvider.Settings?.AgendaHistorySecured ?? false ) &&
            ( SaleVoucherSynchronizationResultDetail?.SynchronizedWithWarningIds.Count ?? 0 ) > 0;

        public bool IsSuccessfullyWithWarningSynchronizedIssueSlipsLinkVisible =>
            ( CompanyCacheProvider.Settings?.AgendaHistorySecured ?? false ) &&
            ( IssueSlipSynchronizationResultDetail?.SynchronizedWithWarningIds.Count ?? 0 ) > 0;

        /// <summary>
        /// Not-included documents count as failures, so this link can show even when no sale
        /// voucher detail arrived.
        /// </summary>
        public bool IsUnsuccessfullySynchronizedSaleVouchersLinkVisible =>
            ( CompanyCacheProvider.Settings?.AgendaHistorySecured ?? false ) &&
            this.UnsuccessfullySynchronizedSaleVouchersCount > 0;
        /// <summary>
        /// Unlike the sale voucher link, issue slips have no not-included share, so only their
        /// error count matters.
        /// </summary>
        public bool IsUnsuccessfullySynchronizedIssueSlipsLinkVisible =>
            ( CompanyCacheProvider.Settings?.AgendaHistorySecured ?? false ) &&
            (this.IssueSlipSynchronizationResultDetail?.SynchronizedWithErrorCount ?? 0) > 0;

        public bool IsNotIncludedWarningVisible => NotIncludedDocumentsCount > 0;

        private SynchronizationResultDetail issueSlipSynchronizationResultDetail;

        /// <summary>
        /// Synchronizační výsledek pro Výdejky.
        /// </summary>
        public SynchronizationResultDetail IssueSlipSynchronizationResultDetail
        {
            get => issueSlipSynchronizationResultDetail;
            set
            {
                // Like the sale voucher detail, every assignment notifies: the issue slip link
                // flags and the overall detail visibility.
                issueSlipSynchronizationResultDetail = value;
                RaisePropertyChanged();
                RaisePropertyChanged( nameof( IsSuccessfullyWithWarningSynchronizedIssueSlipsLinkVisible ) );
                RaisePropertyChanged( nameof( IsUnsuccessfullySynchronizedIssueSlipsLinkVisible ) );
                RaisePropertyChanged( nameof( IsDocumentsSynchronizationResultDetailVisible ) );
            }
        }

        private PredefinedDocumentFilters predefinedDocumentFilters;

        protected PredefinedDocumentFilters PredefinedDocumentFilters
        {
            // Resolved from the container on first use and then reused by each filter command.
            get { return predefinedDocumentFilters ?? ( predefinedDocumentFilters = ContainerProvider.Resolve<PredefinedDocumentFilters>() ); }
        }

        private bool isSettingsButtonVisible;
        /// <summary>
        /// Starts false and is set true only by OnNavigatedTo.
        /// </summary>
        public bool IsSettingsButtonVisible
        {
            get => isSettingsButtonVisible;
            set
            {
                if( isSettingsButtonVisible == value )
                {
                    return;
                }

                isSettingsButtonVisible = value;
                RaisePropertyChanged();
            }
        }

        public SynchronizationResultPageViewModel( INavigationService navigationService ) {
            this.NavigationService = navigationService;
        }

        #region CLOSE PAGE COMMAND

        private DelegateCommand closePageCommand;

        public DelegateCommand ClosePageCommand
        {
            get { return closePageCommand ?? ( closePageCommand = new DelegateCommand( ExecuteClosePageCommand ) ); }
        }

        private async void ExecuteClosePageCommand()
        {
            await this.NavigationService.NavigateBackAsync();
        }

        #endregion

        #region SHOW SALE VOUCHERS SYNCHRONIZED SUCCESSFULLY WITH WARNING COMMAND

        private DelegateCommand showSaleVouchersSynchronizedSuccessfullyWithWarningCommand;

        public DelegateCommand ShowSaleVouchersSynchronizedSuccessfullyWithWarningCommand
        {
            get { return showSaleVouchersSynchronizedSuccessfullyWithWarningCommand ?? ( showSaleVouchersSynchronizedSuccessfullyWithWarningCommand = new DelegateCommand( ExecuteShowSaleVouchersSynchronizedSuccessfullyWithWarning ) ); }
        }

        private DelegateCommand showIsseuSlipsSynchronizedSuccessfullyWithWarningCommand;

        public DelegateCommand ShowIsseuSlipsSynchronizedSuccessfullyWithWarningCommand
        {
            get { return showIsseuSlipsSynchronizedSuccessfullyWithWarningCommand ?? ( showIsseuSlipsSynchronizedSuccessfullyWithWarningCommand = new DelegateCommand( ExecuteShowIssueSlipsSynchronizedSuccessfullyWithWarning ) ); }
        }

        private async void ExecuteShowSaleVouchersSynchronizedSuccessfullyWithWarning()
        {
            var filter = this.PredefinedDocumentFilters.GetSynchronizedWithWarningFilter<SaleVoucherFilter>();
            await NavigateToDocumentsTabPageWithFilter( filter, "SaleVoucherListPage" );
        }

        private async void ExecuteShowIssueSlipsSynchronizedSuccessfullyWithWarning() {
            var filter = this.PredefinedDocumentFilters.GetSynchronizedWithWarningFilter<IssueSlipFilter>();
            await NavigateToDocumentsTabPageWithFilter( filter, "IssueSlipListPage" );
        }
        #endregion

        #region SHOW PAGE WITH UNSUCCESSFULLY SYNCHRONIZED SALE VOUCHERS COMMAND

        private DelegateCommand showUnsuccessfullySynchronizedSaleVouchers;

        public DelegateCommand ShowUnsuccessfullySynchronizedSaleVouchers
        {
            get { return showUnsuccessfullySynchronizedSaleVouchers ?? ( showUnsuccessfullySynchronizedSaleVouchers = new DelegateCommand( ExecuteShowSaleVouchersSynchronizedUnsuccessfully ) ); }
        }


        private DelegateCommand showUnsuccessfullySynchronizedIssueSlip;

        public DelegateCommand ShowUnsuccessfullySynchronizedIssueSlip
        {
            get { return showUnsuccessfullySynchronizedIssueSlip ?? ( showUnsuccessfullySynchronizedIssueSlip = new DelegateCommand( ExecuteShowIssueSlipsSynchronizedUnsuccessfully ) ); }
        }

        /// <summary>
        /// The same filter builders serve both document types; only the generic filter type and the
        /// target tab differ.
        /// </summary>
        private async void ExecuteShowSaleVouchersSynchronizedUnsuccessfully()
        {
            var filter = this.PredefinedDocumentFilters.GetErrorAndNotSynchronizedFilter<SaleVoucherFilter>();
            await NavigateToDocumentsTabPageWithFilter( filter, "SaleVoucherListPage" );
        }

        private async void ExecuteShowIssueSlipsSynchronizedUnsuccessfully()
        {
            var filter = this.PredefinedDocumentFilters.GetErrorAndNotSynchronizedFilter<IssueSlipFilter>();
            await NavigateToDocumentsTabPageWithFilter( filter, "IssueSlipListPage" );
        }

        /// <summary>
        /// The tab is picked through the URI query, e.g.
        /// "DocumentsPage?selectedTab=IssueSlipListPage", while the filter object goes as the
        /// "UserFilter" navigation parameter.
        /// </summary>
        private async Task NavigateToDocumentsTabPageWithFilter( DocumentFilterBase filter, string tabPage ) {
            await this.NavigationService.NavigateToAsync( $"DocumentsPage?selectedTab={tabPage}", ( new NavigationParameters
            {
                { "UserFilter", filter }
            } ) );
        }

        #endregion

        private DelegateCommand openSettingsPageCommand;

        public DelegateCommand OpenSettingsPageCommand
        {
            get { return openSettingsPageCommand ?? ( openSettingsPageCommand = new DelegateCommand( ExecuteOpenSettingsPageCommand, CanExecuteOpenSettingsPageCommand ) ); }
        }

        private async void ExecuteOpenSettingsPageCommand()
        {
            // Goes back rather than forward and passes an "OpenSynchronizationSettings" key whose
            // value is null, so only the key's presence carries the request.
            await this.NavigationService.NavigateBackAsync( ( new NavigationParameters { { "OpenSynchronizationSettings", null } } ) );
        }


        private bool CanExecuteOpenSettingsPageCommand()
        {
            // Always true, so this check never disables the command.
            return true;
        }



        public override void OnNavigatedTo( INavigationParameters parameters )
        {
            // Each key is optional and handled on its own; keys that are absent leave the current
            // values as they are.
            if( parameters.ContainsKey( "DocumentsSyncResult" ) ) {
                // The as cast makes a value of any other type be skipped silently, and both
                // details keep their previous values.
                var documentResultDetail = parameters["DocumentsSyncResult"] as List<SynchronizationResultDetail>;
                if( documentResultDetail != null ) {
                    // AgendaType.Document selects the sale voucher detail. If several entries
                    // share a type only the first is used, and a missing type sets that detail to
                    // null.
                    this.SaleVoucherSynchronizationResultDetail = documentResultDetail.FirstOrDefault( x => x.AgendaType == AgendaType.Document );
                    this.IssueSlipSynchronizationResultDetail = documentResultDetail.FirstOrDefault( x => x.AgendaType == AgendaType.IssueSlip );
                }
            }

            if( parameters.ContainsKey( "NotIncludedDocumentsCount" ) ) {
                // These direct casts throw InvalidCastException unless the value is a boxed int
                // or, for the texts, a string; a null text is accepted.
                NotIncludedDocumentsCount = (int) parameters["NotIncludedDocumentsCount"];
            }

            if( parameters.ContainsKey( "SyncResult" ) ) {
                this.SyncResult = (string) parameters["SyncResult"];
            }

            if( parameters.ContainsKey( "SyncResult2" ) ) {
                this.SyncResult2 = (string) parameters["SyncResult2"];
            }

            // Only the key's presence matters: its value is ignored, and this method never hides
            // the button again.
            if( parameters.ContainsKey( "ShowSettingsButton" ) )
            {
                this.IsSettingsButtonVisible = true;
            }
        }

        /// <summary>
        /// Raises the four link flags again so bindings read AgendaHistorySecured from the company
        /// settings after the admin state changes.
        /// </summary>
        private void OnUserIsAdminChanged()
        {
            this.RaisePropertyChanged( nameof( IsSuccessfullyWithWarningSynchronizedSaleVouchersLinkVisible ) );
            this.RaisePropertyChanged( nameof( IsUnsuccessfullySynchronizedSaleVouchersLinkVisible ) );
            this.RaisePropertyChanged( nameof( IsSuccessfullyWithWarningSynchronizedIssueSlipsLinkVisible ) );
            this.RaisePropertyChanged( nameof( IsUnsuccessfullySynchronizedIssueSlipsLinkVisible ) );
        }

        protected override Task ExecuteInitializeViewModel()
        {
            // The token is kept for ExecuteFinalizeViewModel; finalizing without first
            // initializing would pass it a null token.
            UserIsAdminChangedToken = EventSystem.Subscribe<UserIsAdminChangedEvent>( OnUserIsAdminChanged );

            return Task.CompletedTask;
        }

        protected override Task ExecuteFinalizeViewModel()
        {
            EventSystem.Unsubscribe<UserIsAdminChangedEvent>( UserIsAdminChangedToken );
            return base.ExecuteFinalizeViewModel();
        }
    }
}
