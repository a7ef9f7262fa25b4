/*
 * Drives a page that prints sales or items reports for a chosen period, either straight to a
 * printer or as a preview. Choosing the report type narrows the printer list, may swap the
 * selected printer and resets the print format to that printer's own. Choosing a period type
 * recomputes the start and end dates from today. Both the preview and print commands build a
 * report service from the current selections, load its data, then hand its printable output to the
 * print helper, the PDF exporter or the preview page. IsBusy is held for the whole run, which
 * disables all three commands through ObservesProperty.
 */
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using Velsara.Common.Extensions;
using Velsara.Print.Constants;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ralsaLio.Constants;
using ralsaLio.Exceptions;
using ralsaLio.Models;
using ralsaLio.Navigation;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase;
using ralsaLio.Resources;
using ralsaLio.Services;
using ralsaLio.Utils;
using ralsaLio.Utils.Extensions;
using ralsaLio.ViewModels.Interfaces;
using Xamarin.Forms;

namespace ralsaLio.ViewModels {
    public class ReportPrintPageViewModel : BindableBase, INavigatedAware, IBusyFlagSupport, IViewModelWithNavigationService {

        public INavigationService NavigationService { get; }
        private PeriodType periodType;
        /// <summary>
        /// The setter has no equality check, so assigning any period type, even the current one,
        /// recomputes StartOfPeriod and EndOfPeriod and overwrites any dates set by hand.
        /// </summary>
        public PeriodType PeriodType {
            get => periodType;
            set {
                periodType = value;
                SetStartAndEndOfPeriod();
                RaisePropertyChanged(nameof(PeriodType));
            }
        }

        public IEnumerable<ComboListItem> PeriodTypes { get; set; }

        private PrintReportType selectedPrintReportType;
        public PrintReportType SelectedPrintReportType {
            get => selectedPrintReportType;
            // Raises every property derived from the report type, then re-checks the selected
            // printer, because the items report accepts only A4 PDF or system printers. Switching
            // from sales to items can therefore move the selection to the first such printer.
            set {
                selectedPrintReportType = value;
                RaisePropertyChanged(nameof(SelectedPrintReportType));
                RaisePropertyChanged(nameof(VisiblePrinterList));
                RaisePropertyChanged(nameof(IsPrinterListVisible));
                RaisePropertyChanged(nameof(IsPeriodTypeSelectionEnabled));
                RaisePropertyChanged(nameof(IsPrintFormatVisible));
                RaisePropertyChanged(nameof(IsOrderTypeVisible));
                ChangeSelectedPrinterIfNotInVisiblePrinterList();
            }
        }

        public IEnumerable<ComboListItem> ReportTypes { get; set; }

        private DateTime startOfPeriod;
        public DateTime StartOfPeriod {
            get => startOfPeriod;
            set {
                if (startOfPeriod != value) {
                    startOfPeriod = value;
                    RaisePropertyChanged(nameof(StartOfPeriod));
                }
            }
        }

        private DateTime endOfPeriod;
        public DateTime EndOfPeriod {
            get => endOfPeriod;
            set {
                if (endOfPeriod != value) {
                    endOfPeriod = value;
                    RaisePropertyChanged(nameof(EndOfPeriod));
                }
            }
        }

        public Settings Settings { get; set; }

        private bool isBusy;
        public bool IsBusy {
            get => isBusy;
            set {
                if (isBusy != value) {
                    isBusy = value;
                    RaisePropertyChanged(nameof(IsBusy));
                    RaiseIsFormBusyChanged();
                }
            }
        }

        private string busyMessage;
        public string BusyMessage {
            get => busyMessage;
            set {
                if (busyMessage != value) {
                    busyMessage = value;
                    RaisePropertyChanged(nameof(BusyMessage));
                }
            }
        }

        /// <summary>
        /// Order type is shown only for the items report, and only when it has at least one usable
        /// printer, since only the items report service takes an order type.
        /// </summary>
        public bool IsOrderTypeVisible => IsPrinterListVisible && SelectedPrintReportType == PrintReportType.ItemsReport;
        public Action DoAfterAddressSet => () => { RaisePropertyChanged(nameof(Settings)); };
        /// <summary>
        /// Raised by hand because the print command observes only IsPrinterListVisible and IsBusy,
        /// while its CanExecute also reads printer names and MAC addresses that change outside
        /// those properties.
        /// </summary>
        public Action DoAfterSuffixAdded => () => { PrintReportCommand.RaiseCanExecuteChanged(); };

        /// <summary>
        /// For the items report the period type stays at whatever was last set, for example from
        /// navigation parameters, because the user cannot change it.
        /// </summary>
        public bool IsPeriodTypeSelectionEnabled => SelectedPrintReportType == PrintReportType.SalesReport;

        private DocumentOrderType selectedDocumentOrderType;
        public DocumentOrderType SelectedDocumentOrderType {
            get => selectedDocumentOrderType;
            set {
                selectedDocumentOrderType = value;
                RaisePropertyChanged(nameof(SelectedDocumentOrderType));
            }
        }

        public IEnumerable<ComboListItem> OrderTypes => Lists.DocumentOrderTypes();

        private IEnumerable<Printer> SalesReportPrinterList => PrinterList;
        /// <summary>
        /// Only PDF or system printers whose stored format is A4 can print the items report. If none
        /// match, the printer list is hidden and printing is disabled.
        /// </summary>
        private IEnumerable<Printer> ItemsReportPrinterList => PrinterList.Where(i => i.Port.In(PrinterPort.PDF, PrinterPort.OS) && i.Format == PrintFormat.A4);
        /// <summary>
        /// An unhandled report type throws here, so IsPrinterListVisible, IsOrderTypeVisible,
        /// IsPrintFormatVisible and the print CanExecute throw with it, since they all read this
        /// list.
        /// </summary>
        public IEnumerable<Printer> VisiblePrinterList
        {
            get {
                switch (SelectedPrintReportType) {
                    case PrintReportType.SalesReport:
                        return SalesReportPrinterList;
                    case PrintReportType.ItemsReport:
                        return ItemsReportPrinterList;
                    default:
                        throw new EnumValueNotImplementedException<PrintReportType>(SelectedPrintReportType);
                }
            }
        }

        /// <summary>
        /// True only when the filtered list has at least one printer. IsPrintFormatVisible and
        /// CanExecutePrintReportCommand test it first, so they do not read SelectedPrinter when
        /// nothing can print.
        /// </summary>
        public bool IsPrinterListVisible => VisiblePrinterList?.Any() == true;

        public IEnumerable<ComboListItem> PrintFormats { get; set; }

        /// <summary>
        /// Format choice is offered only for PDF printers and never for the items report, which
        /// always uses the printer's A4 setting.
        /// </summary>
        public bool IsPrintFormatVisible => IsPrinterListVisible && SelectedPrinter.Port == PrinterPort.PDF && SelectedPrintReportType != PrintReportType.ItemsReport;

        private PrintFormat selectedPrintFormat;
        public PrintFormat SelectedPrintFormat {
            get => selectedPrintFormat;
            set {
                if (selectedPrintFormat == value) {
                    return;
                }
                selectedPrintFormat = value;
                RaisePropertyChanged(nameof(SelectedPrintFormat));
            }
        }

        private Printer selectedPrinter;
        /// <summary>
        /// Lazily filled from the cached default printer on first read, and again on any later read
        /// after the field was set to null. The setter adopts the new printer's stored format so
        /// SelectedPrintFormat matches it, while a null printer keeps the previous format.
        /// </summary>
        public Printer SelectedPrinter {
            get => selectedPrinter ??= JsonConvert.DeserializeObject<Printer>(JsonConvert.SerializeObject(CompanyCacheProvider.Printer)); // nechceme menit hodnotu v cachi
            set {
                if (selectedPrinter == value) {
                    return;
                }
                selectedPrinter = value;
                if (value != null) {
                    SelectedPrintFormat = value.Format;
                }
                RaisePropertyChanged(nameof(SelectedPrinter));
                RaisePropertyChanged(nameof(IsPrintFormatVisible));
            }
        }

        private IEnumerable<Printer> printerList;
        public IEnumerable<Printer> PrinterList {
            // Loaded from the repository on first read, ordered by alias, and copied into a list
            // so the report-specific filters can enumerate it repeatedly.
            get => printerList ??= new List<Printer>(ContainerProvider.Resolve<PrinterRepository>().GetAllOrderedByAlias());
            set {
                printerList = value;
                RaisePropertyChanged(nameof(PrinterList));
            }
        }

        private CultureInfo selectedPrintCultureInfo;
        public CultureInfo SelectedPrintCultureInfo {
            // Defaults to the Id of the first culture entry, cast to CultureInfo. An empty list
            // leaves it null, and the getter tries again on the next read.
            get => selectedPrintCultureInfo ??= (CultureInfo) CultureInfoList.FirstOrDefault()?.Id;
            set {
                if (selectedPrintCultureInfo == value) {
                    return;
                }
                selectedPrintCultureInfo = value;
                RaisePropertyChanged(nameof(SelectedPrintCultureInfo));
            }
        }

        private IEnumerable<ComboListItem> cultureInfoList;
        public IEnumerable<ComboListItem> CultureInfoList => cultureInfoList ??= Lists.CultureInfoList();

        /// <summary>
        /// Settings are copied before any report service can be built. Reading SelectedPrinter here
        /// triggers its lazy load, so the format starts as the default printer's.
        /// </summary>
        public ReportPrintPageViewModel(INavigationService navigationService) {
            NavigationService = navigationService;
            Settings = JsonConvert.DeserializeObject<Settings>(JsonConvert.SerializeObject(CompanyCacheProvider.Settings)); // Settings sa tu nemeni; nechceme menit hodnotu v cachi

            PeriodTypes = Lists.PeriodTypes();
            ReportTypes = Lists.PrintReportTypes();
            PrintFormats = Lists.PrintFormats();
            SelectedPrintFormat = SelectedPrinter.Format;

            ShowPrintPreviewCommand = new DelegateCommand(ExecuteShowPrintPreview, CanExecuteShowPrintPreviewCommand)
                .ObservesProperty(() => IsBusy);
            PrintReportCommand = new DelegateCommand(ExecutePrintReport, CanExecutePrintReportCommand)
                .ObservesProperty(() => IsPrinterListVisible)
                .ObservesProperty(() => IsBusy);
            ClosePageCommand = new DelegateCommand(ExecuteClosePage, CanExecuteClosePageCommand)
                .ObservesProperty(() => IsBusy);
        }

        public DelegateCommand ShowPrintPreviewCommand { get; set; }

        bool CanExecuteShowPrintPreviewCommand() => !IsBusy;

        /// <summary>
        /// This is async void and nothing awaits it, so every failure must be caught here. The
        /// catch logs the error and shows it as a notification, and finally resets the busy state
        /// and message.
        /// </summary>
        async void ExecuteShowPrintPreview() {
            IsBusy = true;
            try {
                BusyMessage = Strings.LoadingData;
                IPrintReportService printReportService = GetPrintReportService();
                await printReportService.LoadData();

                BusyMessage = Strings.PrintPreviewPreparing;
                // PDF or system printers set to A4 are previewed as an exported PDF rather than on the
                // preview page. Errors are shown here and the method returns, while the outer
                // finally still clears the busy state.
                if (SelectedPrinter.Port.In(PrinterPort.PDF, PrinterPort.OS) && SelectedPrintFormat == PrintFormat.A4) {
                    try {
                        var pdfPrinter = new PdfPrinter {Port = SelectedPrinter.Port, Format = SelectedPrintFormat};
                        await ContainerProvider.Resolve<IControlIdService>()
                            .ExecuteWithAssociatedControlId(() => DependencyService.Get<IExportService>().ExportAsPdf(printReportService.Printable, true, false, pdfPrinter), "PrintPreviewButton");
                        return;
                    } catch (Exception e) {
                        ExceptionService.LogException(e);
                        DependencyService.Get<IDialogService>().ShowNotification(e.Message);
                        return;
                    }
                }

                // Any other port, or a PDF or system printer with a non-A4 format, is rendered
                // into a preview object for that printer. It is then passed to PrintPreviewPage
                // under the key PrintPreview.
                var paragon = RalsaLioPrintHelper.GetParagonForPreview(printReportService.Printable, SelectedPrinter);
                var navigationParams = new NavigationParameters { { "PrintPreview", paragon } };
                await NavigationService.NavigateToAsync("PrintPreviewPage", navigationParams);
            } catch (Exception e) {
                ExceptionService.LogException(e);
                DependencyService.Get<IDialogService>().ShowNotification(e.Message);
            } finally {
                IsBusy = false;
                BusyMessage = string.Empty;
            }
        }

        public DelegateCommand PrintReportCommand { get; set; }

        /// <summary>
        /// Printing needs the page not busy, a non-empty visible list, and some printer in the full
        /// list that shares the selected printer's MAC address and whose name lacks the localized
        /// Disconnected text. For example, if the only entry with that MAC is named with the
        /// Disconnected text, the command stays disabled.
        /// </summary>
        bool CanExecutePrintReportCommand() => !IsBusy && IsPrinterListVisible && PrinterList.Any(i => i.MacAddress == SelectedPrinter.MacAddress && !i.Name.Contains(Strings.Disconnected));

        async void ExecutePrintReport() {
            IsBusy = true;
            try {
                var printReportService = GetPrintReportService();
                BusyMessage = Strings.LoadingData;
                await printReportService.LoadData();
                // The chosen format is written onto the selected printer before printing, because
                // the print helper receives only the printer and would otherwise use its stored
                // format.
                SelectedPrinter.Format = SelectedPrintFormat;
                BusyMessage = printReportService.PrintBusyMessage;

                await ContainerProvider.Resolve<IControlIdService>().ExecuteWithAssociatedControlId(() => RalsaLioPrintHelper.Print(printReportService.Printable, SelectedPrinter), "PrintSalesReportButton");
            } catch (Exception e) {
                ExceptionService.LogException(e);
                DependencyService.Get<IDialogService>().ShowNotification(e.Message);
            } finally {
                IsBusy = false;
                BusyMessage = string.Empty;
            }
        }

        public DelegateCommand ClosePageCommand { get; set; }

        bool CanExecuteClosePageCommand() => !IsBusy;

        async void ExecuteClosePage() {
            await NavigationService.NavigateBackAsync();
        }

        /// <summary>
        /// Bounds are computed from today's date at midnight through the date extension helpers. A
        /// period type not listed in the switch collapses both bounds to today.
        /// </summary>
        void SetStartAndEndOfPeriod() {
            var now = DateTime.Today;
            switch (PeriodType) {
                case PeriodType.Yearly:
                    StartOfPeriod = now.StartOfYear();
                    EndOfPeriod = now.EndOfYear();
                    break;
                case PeriodType.Quarterly:
                    StartOfPeriod = now.StartOfQuarter();
                    EndOfPeriod = now.EndOfQuarter();
                    break;
                case PeriodType.Monthly:
                    StartOfPeriod = now.StartOfMonth();
                    EndOfPeriod = now.EndOfMonth();
                    break;
                case PeriodType.Weekly:
                    StartOfPeriod = now.StartOfWeek();
                    EndOfPeriod = now.EndOfWeek();
                    break;
                default:
                    StartOfPeriod = EndOfPeriod = now;
                    break;
            }
        }

        /// <summary>
        /// A new service is built on each command run, so data is reloaded every time. The sales
        /// service takes the selected printer, while the items service takes the order type
        /// instead. Other report types throw, and the calling command catches the error and shows
        /// it.
        /// </summary>
        IPrintReportService GetPrintReportService() {
            switch (SelectedPrintReportType) {
                case PrintReportType.SalesReport:
                    return new SalesReportPrintService(PeriodType, StartOfPeriod, EndOfPeriod, Settings, SelectedPrintCultureInfo, SelectedPrinter);
                case PrintReportType.ItemsReport:
                    return new ItemsReportPrintService(PeriodType, StartOfPeriod, EndOfPeriod, Settings, SelectedPrintCultureInfo, SelectedDocumentOrderType);
                default:
                    throw new EnumValueNotImplementedException<PrintReportType>(SelectedPrintReportType);
            }
        }

        /// <summary>
        /// Keeps the selection valid for the new report type. If the current printer's Id is absent
        /// from the visible list, it moves to the first visible printer, and then the format is
        /// reset to that printer's stored one.
        /// </summary>
        void ChangeSelectedPrinterIfNotInVisiblePrinterList() {
            if (VisiblePrinterList.All(x => x.Id != SelectedPrinter.Id)) {
                SelectedPrinter = VisiblePrinterList.FirstOrDefault();
            }
            if (SelectedPrinter != null) {
                SelectedPrintFormat = SelectedPrinter.Format;
            }
        }

        public void OnNavigatedFrom(INavigationParameters parameters) { }

        public void OnNavigatedTo(INavigationParameters parameters) {
            // Period type and order type are expected together: OrderType is read only when
            // PeriodType is present, and both are cast directly. Setting PeriodType here also
            // recomputes the period dates.
            if (parameters.ContainsKey(nameof(PeriodType))) {
                PeriodType = (PeriodType) parameters[nameof(PeriodType)];
                SelectedDocumentOrderType = (DocumentOrderType)parameters["OrderType"];
            }
            // Raised in every case so the bound order type selector refreshes even when no
            // parameters arrived.
            RaisePropertyChanged(nameof(SelectedDocumentOrderType));
        }

        /// <summary>
        /// IsFormBusy mirrors IsBusy, and the IsBusy setter raises IsFormBusyChanged so that
        /// IBusyFlagSupport listeners follow it.
        /// </summary>
        public bool IsFormBusy => IsBusy;
        public event System.ComponentModel.PropertyChangedEventHandler IsFormBusyChanged;
        public void RaiseIsFormBusyChanged() { IsFormBusyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(IsFormBusy))); }
    }
}
