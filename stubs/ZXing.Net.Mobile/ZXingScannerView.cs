// Stand-in for ZXing.Net.Mobile.Forms' ZXingScannerView: a camera scanner view. This machine has
// no camera, so the view shows nothing and never reports a scan result.
using System.Windows.Input;
using Xamarin.Forms;
using ZXing.Mobile;

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingScannerView : View
    {
        public bool IsAnalyzing { get; set; }

        public bool IsScanning { get; set; }

        public MobileBarcodeScanningOptions Options { get; set; }

        /// <summary>
        /// Would be run with the ZXing.Result of each code read.
        /// </summary>
        public ICommand ScanResultCommand { get; set; }

        public bool IsTorchOn { get; set; }

        public void ToggleTorch()
        {
            IsTorchOn = !IsTorchOn;
        }
    }
}
