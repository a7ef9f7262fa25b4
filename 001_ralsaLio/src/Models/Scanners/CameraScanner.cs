/*
 * Camera scanner settings. IsUsed and IsContinuousScanningActive raise a change notification only
 * when their value actually changes. Interval, IsSoundAllowed and IsTorchAutomatic are plain
 * properties that notify nothing. Type is fixed to Camera and excluded from JSON. ScannerEquals,
 * reached through ScannerBase.Equals, compares all five settings.
 */
using ralsaLio.Constants;
using Newtonsoft.Json;
using System;

namespace ralsaLio.Models.Scanners
{
    public class CameraScanner : ScannerBase<CameraScanner>
    {
        private bool isUsed;
        private bool isContinuousScanningActive;

        public bool IsUsed
        {
            get => isUsed;
            set
            {
                // Assigning the value already held returns before the notification, so setting
                // true over true stays silent.
                if(isUsed == value)
                    return;

                isUsed = value;
                OnPropertyChanged(nameof(IsUsed));
            }
        }
        
        public bool IsContinuousScanningActive
        {
            get => isContinuousScanningActive;
            set
            {
                if(isContinuousScanningActive == value)
                    return;

                isContinuousScanningActive = value;
                OnPropertyChanged(nameof(IsContinuousScanningActive));
            }
        }

        public int Interval { get; set; }

        public bool IsSoundAllowed { get; set; }

        public bool IsTorchAutomatic { get; set; }

        [JsonIgnore]
        public override ScannerTypeEnum Type => ScannerTypeEnum.Camera;

        protected override bool ScannerEquals(CameraScanner other)
        {
            return isUsed == other.isUsed && IsContinuousScanningActive == other.IsContinuousScanningActive &&
                   Interval == other.Interval && IsSoundAllowed == other.IsSoundAllowed && IsTorchAutomatic == other.IsTorchAutomatic;
        }
    }
}
