// Stand-in for ZXing.Net.Mobile's MobileBarcodeScanningOptions: how a scanner view would read
// codes (kept for the camera; this machine has none).
using System.Collections.Generic;

namespace ZXing.Mobile
{
    public delegate CameraResolution CameraResolutionSelectorDelegate(List<CameraResolution> availableResolutions);

    public class MobileBarcodeScanningOptions
    {
        public int DelayBetweenContinuousScans { get; set; }

        public int InitialDelayBeforeAnalyzingFrames { get; set; }

        public int DelayBetweenAnalyzingFrames { get; set; }

        public bool? TryHarder { get; set; }

        public bool TryInverted { get; set; }

        public bool DisableAutofocus { get; set; }

        public bool UseNativeScanning { get; set; }

        public List<BarcodeFormat> PossibleFormats { get; set; }

        public bool? PureBarcode { get; set; }

        public CameraResolutionSelectorDelegate CameraResolutionSelector { get; set; }
    }
}
