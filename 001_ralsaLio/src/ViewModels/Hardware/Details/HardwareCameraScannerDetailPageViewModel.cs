/*
 * View model for the camera scanner detail page. It holds the edited CameraScanner, compares it
 * with the cached camera scanner to detect unsaved edits, and exposes two visibility flags derived
 * from that scanner. Each assigned scanner gets a PropertyChanged subscription, so toggling IsUsed
 * or IsContinuousScanningActive re-raises the matching flag.
 */
using System;
using System.ComponentModel;
using ralsaLio.Events;
using ralsaLio.Models.Scanners;
using Prism.Navigation;

namespace ralsaLio.ViewModels.Hardware.Details
{
    public class HardwareCameraScannerDetailPageViewModel : ScannerDetailViewModelBase<CameraScanner, CameraScannerChangedEvent>
    {
        private CameraScanner scanner;

        public override CameraScanner Scanner
        {
            get => scanner;
            set
            {
                // This uses Equals rather than a reference check, and when the current scanner is
                // null the assignment always goes ahead.
                if (scanner?.Equals(value) == true) return;

                scanner = value;

                if (scanner != null)
                {
                    scanner.PropertyChanged += ScannerOnPropertyChanged;
                }

                // Both flags read Scanner, so they are re-raised whenever the instance changes.
                RaisePropertyChanged(nameof(Scanner));
                RaisePropertyChanged(nameof(AreExtendedSettingsVisible));
                RaisePropertyChanged(nameof(IsScanningIntervalVisible));
            }
        }

        protected override Func<CameraScanner> ScannerFromCache => () => ScannerCache.CameraScanner;

        public override bool IsFormDirty => base.IsFormDirty && !Scanner.Equals(ScannerCache.CameraScanner);

        public bool AreExtendedSettingsVisible => Scanner?.IsUsed == true;
        public bool IsScanningIntervalVisible => Scanner?.IsContinuousScanningActive == true;

        public HardwareCameraScannerDetailPageViewModel(INavigationService navigationService) : base(navigationService)
        {
        }

        /// <summary>
        /// Only the two properties behind the visibility flags are forwarded; other scanner changes
        /// are ignored here.
        /// </summary>
        private void ScannerOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(CameraScanner.IsUsed))
            {
                RaisePropertyChanged(nameof(AreExtendedSettingsVisible));
            }
            else if (e.PropertyName == nameof(CameraScanner.IsContinuousScanningActive))
            {
                RaisePropertyChanged(nameof(IsScanningIntervalVisible));
            }
        }
    }
}
