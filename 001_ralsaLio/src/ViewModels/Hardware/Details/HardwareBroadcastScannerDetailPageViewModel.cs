/*
 * View model for the broadcast scanner detail page. It binds a BroadcastScanner to the shared
 * scanner-detail base and compares it with the cached broadcast scanner to decide whether there
 * are unsaved edits.
 */
using System;
using ralsaLio.Events;
using ralsaLio.Models.Scanners;
using Prism.Navigation;

namespace ralsaLio.ViewModels.Hardware.Details
{
    public class HardwareBroadcastScannerDetailPageViewModel : ScannerDetailViewModelBase<BroadcastScanner, BroadcastScannerSettingsChanged>
    {
        private BroadcastScanner scanner;

        public override BroadcastScanner Scanner
        {
            get => scanner;
            set
            {
                // This is a reference comparison, so assigning the same instance again raises no
                // change notification.
                if (scanner == value) return;

                scanner = value;
                RaisePropertyChanged(nameof(Scanner));
            }
        }

        protected override Func<BroadcastScanner> ScannerFromCache => () => ScannerCache.BroadcastScanner;

        /// <summary>
        /// The form counts as dirty only when the base reports dirty and the edited scanner differs
        /// from the cached one by Equals.
        /// </summary>
        public override bool IsFormDirty => base.IsFormDirty && !Scanner.Equals(ScannerCache.BroadcastScanner);

        public HardwareBroadcastScannerDetailPageViewModel(INavigationService navigationService) : base(navigationService)
        {
        }
    }
}
