/*
 * Hosts a ZXing barcode scanner inside ScannerViewWrapper. The scanner is created when the control
 * becomes visible and a CameraScanner is set, and it is detached when the control is hidden.
 * Bindable properties supply its scanning state, analyzing state and result command, and later
 * IsAnalyzing changes are passed on to the live scanner. Size changes update a width-to-height
 * ratio. On UWP and Android, a ratio change starts a delayed rebuild of the scanner so that the
 * camera resolution closest to the control's shape can be chosen again.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing;
using ZXing.Mobile;
using ZXing.Net.Mobile.Forms;
using Xamarin.Essentials;
using Device = Xamarin.Forms.Device;
using Prism.Commands;
using ralsaLio.Models.Scanners;

namespace ralsaLio.Controls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CameraScannerView
	{
		#region Bindable Properties

		public static readonly BindableProperty ScanResultCommandProperty = BindableProperty.Create("ScanResultCommand",
			typeof(DelegateCommand<Result>), typeof(CameraScannerView), null, BindingMode.OneWay);

		public static readonly BindableProperty CameraScannerProperty = BindableProperty.Create("CameraScanner",
			typeof(CameraScanner), typeof(CameraScannerView), null, BindingMode.OneWay);

		public static readonly BindableProperty IsScanningProperty = BindableProperty.Create("IsScanning",
			typeof(bool), typeof(CameraScannerView), false, BindingMode.TwoWay);

		public static readonly BindableProperty IsAnalyzingProperty = BindableProperty.Create("IsAnalyzing",
			typeof(bool), typeof(CameraScannerView), false, BindingMode.TwoWay);

		#endregion

		#region Command properties

		public DelegateCommand<Result> ScanResultCommand
		{
			get => (DelegateCommand<Result>) GetValue(ScanResultCommandProperty);
			set => SetValue(ScanResultCommandProperty, value);
		}

		public CameraScanner CameraScanner
		{
			get => (CameraScanner) GetValue(CameraScannerProperty);
			set => SetValue(CameraScannerProperty, value);
		}

		public bool IsScanning
		{
			get => (bool) GetValue(IsScanningProperty);
			set => SetValue(IsScanningProperty, value);
		}

		public bool IsAnalyzing
		{
			get => (bool) GetValue(IsAnalyzingProperty);
			set => SetValue(IsAnalyzingProperty, value);
		}

		/// <summary>
		/// Computed only; its change notification is raised by hand when IsAnalyzing changes, in
		/// OnPropertyChanged.
		/// </summary>
		public bool IsAnalyzingOpposite => !IsAnalyzing;

		private DelegateCommand toggleTorchCommand;

		public DelegateCommand ToggleTorchCommand => toggleTorchCommand ??
		    (toggleTorchCommand = new DelegateCommand(() => { scannerView?.ToggleTorch(); }));

		private DelegateCommand closeCommand;

		public DelegateCommand CloseCommand => closeCommand ??
		    (closeCommand = new DelegateCommand(ExecuteCloseCameraCommand));

		private DelegateCommand startScanningCommand;

		public DelegateCommand StartScanningCommand => startScanningCommand ??
		    (startScanningCommand = new DelegateCommand(() => IsAnalyzing = true));

		#endregion

		#region Private properties

		private MobileBarcodeScanningOptions scanningOptions;

		/// <summary>
		/// Built once, on the first AddScannerView, so CameraScanner.Interval is read only then and
		/// must not be null at that moment; AddOrRemoveScannerView checks that before adding.
		/// </summary>
		private MobileBarcodeScanningOptions ScanningOptions => scanningOptions ?? (scanningOptions =
			new MobileBarcodeScanningOptions
			{
				DelayBetweenContinuousScans = CameraScanner.Interval,
				InitialDelayBeforeAnalyzingFrames = 300,
				DelayBetweenAnalyzingFrames = 150,
				TryHarder = true,
				TryInverted = true,
				DisableAutofocus = false,
				UseNativeScanning = true,
				PossibleFormats = new List<BarcodeFormat>()
				{
					BarcodeFormat.EAN_13,
					BarcodeFormat.EAN_8,
				},
				PureBarcode = true,
				CameraResolutionSelector = GetOptimalCameraResolutionMatchingControlRatio
			});

		private ZXingScannerView scannerView;

		private CancellationTokenSource sizeChangedCancellationTokenSource;

		private bool isAfterFirstResizing = false;

		private double actualControlRatio;

		private double ActualControlRatio
		{
			get => actualControlRatio;
			set
			{
				// Ratio changes under 0.1 are ignored, e.g. 1.33 to 1.40 keeps 1.33, so small
				// layout jitter does not rebuild the camera; accepted changes notify
				// "ActualControlRatio", which OnPropertyChanged turns into a rebuild.
				if (Math.Abs(actualControlRatio - value) < 0.1)
				{
					return;
				}

				actualControlRatio = value;
				OnPropertyChanged();
			}
		}

		#endregion

		#region Ctor

		public CameraScannerView()
		{
			InitializeComponent();
			SizeChanged += CameraScannerViewOnSizeChanged;
		}

		#endregion

		#region Private methods

		private void ExecuteCloseCameraCommand()
		{
			IsAnalyzing = false;
			IsScanning = false;
		}

		private void CameraScannerViewOnSizeChanged(object sender, EventArgs e)
		{
			// Before layout the height can be 0 or negative, so a square ratio is used instead of
			// dividing by it.
			if (Height <= 0.0)
			{
				ActualControlRatio = 1.0;
				return;
			}

			ActualControlRatio = Width / Height;
		}

		private void ReplaceCameraScannerViewAfterControlRatioChangedByPlatform()
		{
			switch (Device.RuntimePlatform)
			{
				case "iOS":
					break;

				case "UWP":
					ReplaceCameraScannerViewAfterControlRatioChanged();
					break;

				case "Android":
					ReplaceCameraScannerViewAfterControlRatioChangedAndroid();
					break;
			}
		}

		/// <summary>
		/// Each call cancels the pending run, so only the last size change within 500 ms rebuilds
		/// the view. A cancelled delay throws and ends the task without setting
		/// isAfterFirstResizing. The first run that completes only sets the flag, so the initial
		/// sizing does not rebuild.
		/// </summary>
		private void ReplaceCameraScannerViewAfterControlRatioChanged()
		{
			sizeChangedCancellationTokenSource?.Cancel();
			sizeChangedCancellationTokenSource = new CancellationTokenSource();
			Task.Run(async () =>
			{
				await Task.Delay(500, sizeChangedCancellationTokenSource.Token);

				if (isAfterFirstResizing && !sizeChangedCancellationTokenSource.IsCancellationRequested)
				{
					// Adding or removing child views touches the UI, so it is marshalled off the
					// background task.
					await MainThread.InvokeOnMainThreadAsync(AddOrRemoveScannerView);
				}

				isAfterFirstResizing = true;
			}, sizeChangedCancellationTokenSource.Token);
		}

		private void ReplaceCameraScannerViewAfterControlRatioChangedAndroid()
		{
			// On Android the old scanner is detached at once and stays detached until the delayed
			// run re-adds one.
			if (isAfterFirstResizing)
			{
				RemoveScannerView();
			}

			ReplaceCameraScannerViewAfterControlRatioChanged();
		}

		protected override void OnPropertyChanged(string propertyName = null)
		{
			base.OnPropertyChanged(propertyName);

			switch (propertyName)
			{
				case "IsVisible":
					// Visibility alone decides whether a scanner exists.
					AddOrRemoveScannerView();
					break;

				case "IsAnalyzing":
					OnPropertyChanged("IsAnalyzingOpposite");
					if (scannerView != null)
					{
						scannerView.IsAnalyzing = IsAnalyzing;
					}
					break;

				case "ActualControlRatio":
					ReplaceCameraScannerViewAfterControlRatioChangedByPlatform();
					break;
			}
		}

		private void AddOrRemoveScannerView()
		{
			if (IsVisible)
			{
				if (CameraScanner != null)
				{
					AddScannerView();
				}
			}
			else if (scannerView != null)
			{
				RemoveScannerView();
			}
		}

		private void AddScannerView()
		{
			// A fresh scanner is made on every add, but it shares the single cached options
			// object, including the resolution selector that reads the current ActualControlRatio.
			scannerView = new ZXingScannerView()
			{
				IsAnalyzing = IsAnalyzing,
				IsScanning = IsScanning,
				Options = ScanningOptions,
				ScanResultCommand = ScanResultCommand
			};

			ScannerViewWrapper.Content = scannerView;

			// The torch is switched on from a background task after 800 ms, only when
			// CameraScanner asks for an automatic torch.
			if (CameraScanner.IsTorchAutomatic && !scannerView.IsTorchOn)
			{
				Task.Run(async () =>
				{
					await Task.Delay(800);
					scannerView.IsTorchOn = true;
				});
			}
		}

		private void RemoveScannerView()
		{
			// Only the wrapper is cleared; the scannerView field still refers to the detached
			// scanner, so the torch command and IsAnalyzing updates keep reaching it.
			ScannerViewWrapper.Content = null;
		}

		private CameraResolution GetOptimalCameraResolutionMatchingControlRatio(
			List<CameraResolution> availableResolutions)
		{
			// On iOS no resolution is proposed.
			if (Device.RuntimePlatform == "iOS")
			{
				return null;
			}

			(CameraResolution Closest, double CurrentDiffCloseness)? potentiallyClosestResolution = null;

			// Example: with a control ratio of 0.75, 320x240 is skipped as under 470, 640x480
			// (1.33, diff 0.58) beats 1280x720 (1.78, diff 1.03). Because the comparison is
			// strict, ties keep the earlier resolution.
			foreach (var resolution in availableResolutions)
			{
				if (resolution.Height >= 470 && resolution.Width >= 470)
				{
					var resolutionRatio = resolution.Width / (double) resolution.Height;
					var currentDiffCloseness = Math.Abs(ActualControlRatio - resolutionRatio);

					if (potentiallyClosestResolution == null || potentiallyClosestResolution.Value.CurrentDiffCloseness > currentDiffCloseness)
					{
						potentiallyClosestResolution = (resolution, currentDiffCloseness);
					}
				}
			}

			// When no resolution is at least 470 on both sides, null is returned.
			if (potentiallyClosestResolution == null)
			{
				return null;
			}

			return potentiallyClosestResolution.Value.Closest;
		}

		#endregion
	}
}
