/*
 * View model for the scanner tab page. It lists the scanner types offered on the current platform
 * and opens the detail page for the one chosen. A selection cancels any pending one, creates a new
 * cancellation source, maps the type to a page name and navigates from a background task on the
 * main thread. The shared cancellation source also feeds the command's CanExecute, which is
 * re-checked whenever IsBusy changes. Initialization and state saving do nothing.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using ralsaLio.Constants;
using ralsaLio.Navigation;
using ralsaLio.Providers;
using ralsaLio.Services.Scanner;
using ralsaLio.ViewModels.Attributes;
using ralsaLio.ViewModels.BaseViewModels;
using ralsaLio.Views.Hardware.Tabs;
using Prism.Commands;
using Xamarin.Essentials;

namespace ralsaLio.ViewModels.Hardware.TabPages
{
    [BindViewModelToView(typeof(HardwareScannerTabPage))]
    public class HardwareScannerTabPageViewModel : EditableTabPageViewModelBase<HardwarePageViewModel>
    {
        private CancellationTokenSource scannerActionCancellationTokenSource;
        private List<ScannerTypeEnum> scannerList;
        private DelegateCommand<ScannerTypeEnum?> selectScannerCommand;

        /// <summary>
        /// The list is resolved from the container on first read and then cached for the life of
        /// the view model.
        /// </summary>
        public List<ScannerTypeEnum> ScannerList =>
            scannerList ?? (scannerList = ContainerProvider.Resolve<ScannerByPlatformProvider>().GetScannerTypeListByPlatform());

        public DelegateCommand<ScannerTypeEnum?> SelectScannerCommand =>
            selectScannerCommand ?? (selectScannerCommand =
                new DelegateCommand<ScannerTypeEnum?>(ExecuteSelectScanner, CanExecuteSelectScanner)
                    .ObservesProperty(() => IsBusy));

        public HardwareScannerTabPageViewModel(HardwarePageViewModel parentViewModel) : base(parentViewModel)
        {
        }

        /// <summary>
        /// Null types are rejected. While busy, selection stays enabled only if a source exists and
        /// has not been cancelled; for example, IsBusy true with a fresh source gives true, and
        /// with no source gives false.
        /// </summary>
        private bool CanExecuteSelectScanner(ScannerTypeEnum? type) =>
            type != null && (!IsBusy || scannerActionCancellationTokenSource?.IsCancellationRequested == false);

        private async void ExecuteSelectScanner(ScannerTypeEnum? type)
        {
            // Cancelling first drops a still-pending earlier navigation task before the new source
            // replaces it.
            scannerActionCancellationTokenSource?.Cancel();
            scannerActionCancellationTokenSource = new CancellationTokenSource();

            string detailPage;
            switch (type)
            {
                case ScannerTypeEnum.Camera:
                    detailPage = "HardwareCameraScannerDetailPage";
                    break;

                case ScannerTypeEnum.Broadcast:
                    detailPage = "HardwareBroadcastScannerDetailPage";
                    break;

                default:
                    // Any type other than Camera or Broadcast ends up here, before navigation is
                    // attempted.
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }

            try
            {
                await Task.Run(async () =>
                {
                    if (scannerActionCancellationTokenSource.IsCancellationRequested) return;

                    // Task.Run runs on a pool thread, so the navigation call is marshalled back to
                    // the main thread.
                    await MainThread.InvokeOnMainThreadAsync(async ()
                        => await ParentViewModel.NavigationService.NavigateToAsync(detailPage));
                }, scannerActionCancellationTokenSource.Token);
            }
            catch (OperationCanceledException)
            {
                // A newer selection replaced this one before it started.
            }
        }

        protected override Task ExecuteInitializeViewModel()
        {
            return Task.CompletedTask;
        }

        public override Task ExecuteSaveViewModelState()
        {
            return Task.CompletedTask;
        }
    }
}
