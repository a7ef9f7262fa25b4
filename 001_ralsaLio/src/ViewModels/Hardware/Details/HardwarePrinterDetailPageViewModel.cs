/*
 * Edits one printer's settings, either a newly created printer or one loaded by id in
 * OnNavigatedTo. On initialization the list of found printers is filled. On iOS and UWP the
 * results of BLE, Bluetooth and system printer searches are merged in, and the list is filled
 * again when a USB printer is attached. Choosing a device changes Printer.MacAddress. A
 * PropertyChanged handler then copies the name, type and port from the matching PrinterInfo and
 * raises the visibility flags, which all derive from MacAddress and Format. Saving validates the
 * TCP or SMB fields and may ask the user before inserting or updating through the repository. It
 * then publishes HardwareSettingsChangedEvent and navigates back with the printer id.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using ralsaLio.Api.Services;
using ralsaLio.Constants;
using ralsaLio.Events;
using ralsaLio.Events.WeakEvents;
using ralsaLio.Models;
using ralsaLio.Models.Extensions;
using ralsaLio.Navigation;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase;
using ralsaLio.Resources;
using ralsaLio.Services;
using ralsaLio.Utils;
using ralsaLio.ViewModels.BaseViewModels;
using ralsaLio.ViewModels.Interfaces;
using Prism.Navigation;
using Velsara.Common.Constants;
using Velsara.Common.Extensions;
using Velsara.Common.Services;
using Velsara.Common.Util;
using Velsara.Print.Constants;
using Velsara.Print.Interfaces;
using Velsara.Print.Models;
using Velsara.Print.Utils;
using Xamarin.Forms;
using IApplicationService = ralsaLio.Services.IApplicationService;
using IPrintService = Velsara.Print.Interfaces.IPrintService;

namespace ralsaLio.ViewModels.Hardware.Details
{
    public class HardwarePrinterDetailPageViewModel : EditableViewModelBase, IViewModelWithNavigationService
    {
        #region Private events declarations

        /// <summary>
        /// Created once and kept in a field, so every printer assigned gets the same delegate
        /// wrapped by WeakRefEventAggregator.
        /// </summary>
        private Action<object, PropertyChangedEventArgs> printerPropertyChangedAction;

        #endregion

        #region Private fields

        /// <summary>
        /// Set only when OnNavigatedTo loads a stored printer. On save it chooses Update over
        /// Insert.
        /// </summary>
        private bool isBeingEdited;

        private PrinterRepository printerRepository;
        private Models.Printer printer;
        private IEnumerable<PrinterInfo> printerInfoList;
        private IEnumerable<PrintProtocolInfo> printProtocolInfoList;
        private PrinterType printProtocol;
        private IEnumerable<ComboListItem> numberOfCharsPrintedOnRowList;
        private IEnumerable<ComboListItem> printFormats;
        /// <summary>
        /// Bit flags for the fields that failed validation. They are set only when the user stops
        /// the save from the validation dialog.
        /// </summary>
        private HardwareSettingsInvalidValue hardwareSettingsInvalidValue;

        #endregion

        #region INavigationService

        public INavigationService NavigationService { get; }

        #endregion

        #region Private repositories

        /// <summary>
        /// Resolved from the container on first use, then reused.
        /// </summary>
        private PrinterRepository PrinterRepository =>
            printerRepository ?? (printerRepository = ContainerProvider.Resolve<PrinterRepository>());

        #endregion

        #region Public properties

        #region Main Settings

        public Models.Printer Printer
        {
            get => printer;
            set
            {
                // Assigning the same instance does nothing, so it neither subscribes again nor
                // raises events.
                if (printer == value)
                {
                    return;
                }

                printer = value;

                printerPropertyChangedAction ??= PrinterOnPropertyChanged;
                // Subscribes to the new printer so that device and format edits update the
                // dependent flags.
                Printer.PropertyChanged += WeakRefEventAggregator.AddHandler<PropertyChangedEventHandler>(Printer, printerPropertyChangedAction);

                RaisePropertyChanged();
                // Every flag below reads Printer, so all of them are raised for the new instance.
                RaiseVisibilityOfPrinterDependentProperties();
            }
        }

        public IEnumerable<PrinterInfo> PrinterInfoList
        {
            get => printerInfoList;
            set
            {
                printerInfoList = value;
                RaisePropertyChanged();
                // ShowPrinterPicker is computed from this list, so its binding is refreshed as
                // well.
                RaisePropertyChanged(nameof(ShowPrinterPicker));
            }
        }

        /// <summary>
        /// False until SetPrinterInfoList has run: the page's bindings read it before the page
        /// appears.
        /// </summary>
        public bool ShowPrinterPicker => PrinterInfoList?.Any() == true;

        /// <summary>
        /// Computed on first read and then cached.
        /// </summary>
        public IEnumerable<PrintProtocolInfo> PrintProtocolInfoList =>
            printProtocolInfoList ?? (printProtocolInfoList = PrintProtocolInfo.GetNetworkPrinterProtocolInfos());

        public PrinterType PrintProtocol
        {
            get => printProtocol;
            set
            {
                if (printProtocol == value)
                {
                    return;
                }

                printProtocol = value;
                RaisePropertyChanged();
            }
        }

        public IEnumerable<ComboListItem> NumberOfCharsPrintedOnRowList =>
            numberOfCharsPrintedOnRowList ?? (numberOfCharsPrintedOnRowList = Lists.NumberOfCharsPrintedOnRow());
        
        public IEnumerable<ComboListItem> PrintFormats =>
            printFormats ?? (printFormats = Lists.PrintFormats());

        public HardwareSettingsInvalidValue HardwareSettingsInvalidValue
        {
            get => hardwareSettingsInvalidValue;
            set
            {
                if (hardwareSettingsInvalidValue == value)
                {
                    return;
                }

                hardwareSettingsInvalidValue = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Shown for the TCP or SMB address, or for a system printer whose format is Paragon. For
        /// example, a system printer set to A4 hides the protocol choice. TCP and SMB need an exact
        /// match, while the system check uses Contains.
        /// </summary>
        public bool IsPrintProtocolVisible => Printer?.MacAddress?.In("TcpMacAddress", "SmbMacAddress") == true ||
                                              (Printer?.MacAddress?.Contains("SystemMacAddress") == true && Printer?.Format == PrintFormat.Paragon);

        public bool AreNetworkSettingsVisible => Printer?.MacAddress == "TcpMacAddress";

        public bool AreSharedSettingsVisible => Printer?.MacAddress == "SmbMacAddress";

        /// <summary>
        /// Shown when the address counts as PDF for PrintHelper, or when it contains the system
        /// marker.
        /// </summary>
        public bool IsPrintFormatSettingsVisible => PrintHelper.IsPdfMacAddress(Printer?.MacAddress) ||
                                                            Printer?.MacAddress?.Contains("SystemMacAddress") == true;

        /// <summary>
        /// Shown only for a system printer in A4 format.
        /// </summary>
        public bool IsPdfDirectPrintWarningVisible => Printer?.MacAddress?.Contains("SystemMacAddress") == true &&
                                                      Printer?.Format == PrintFormat.A4;

        public bool AreParagonRelatedSettingsVisible => Printer?.Format == PrintFormat.Paragon;

        /// <summary>
        /// Resolved on every read. Read-only users cannot save (see CanExecuteSaveViewModelState).
        /// </summary>
        public bool IsEditable => !ContainerProvider.Resolve<IReadOnlyUserService>().IsReadOnlyUser;

        #endregion

        #endregion

        #region Ctor

        public HardwarePrinterDetailPageViewModel(INavigationService navigationService)
        {
            NavigationService = navigationService;
        }

        #endregion

        #region Protected methods

        protected override async Task ExecuteInitializeViewModel()
        {
            SetPrinterInfoList();
            // Each USB attach refreshes the list. The attached device replaces the current choice
            // only when no address is set or the PDF address is selected, so a chosen device is
            // kept. Setting MacAddress also goes through PrinterOnPropertyChanged.
            EventSystem.Subscribe<UsbPrinterAttachedEvent, PrinterInfo>(sender =>
            {
                SetPrinterInfoList();
                if (Printer != null)
                {
                    if (string.IsNullOrWhiteSpace(Printer.MacAddress) ||
                        Printer.MacAddress == "PdfPrintMacAddress")
                    {
                        Printer.MacAddress = sender.MacAddress;
                    }
                }
            });

            // Platform searches run one after another, and each merges its results into the list
            // that SetPrinterInfoList built. On UWP Bluetooth runs first, then system printers.
            if (Device.RuntimePlatform == Device.iOS)
            {
                await SearchBlePrintersAsync();
            }

            if (Device.RuntimePlatform == Device.UWP)
            {
                await SearchBluetoothPrintersAsync();
                await SearchUsbPrintersAsync();
            }
        }

        #endregion

        #region Private methods

        private void PrinterOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // An address change copies the device data and refreshes all flags. A format change
            // raises only the warning and Paragon flags.
            if (e.PropertyName.Equals(nameof(Printer.MacAddress)))
            {
                HandleMacAddressChange();
                RaiseVisibilityOfPrinterDependentProperties();
            }
            else if (e.PropertyName.Equals(nameof(Printer.Format)))
            {
                RaisePropertyChanged(nameof(IsPdfDirectPrintWarningVisible));
                RaisePropertyChanged(nameof(AreParagonRelatedSettingsVisible));
            }
        }

        private void HandleMacAddressChange()
        {
            // If no found printer has the address, the name, type and port stay as they were, but
            // the port rule below still applies.
            var selectedPrinter = PrinterInfoList.FirstOrDefault(i => i.MacAddress == Printer.MacAddress);
            if (selectedPrinter != null)
            {
                Printer.Name = selectedPrinter.PrinterName;
                Printer.MacAddress = selectedPrinter.MacAddress;
                Printer.Type = selectedPrinter.PrinterType;
                // Re-seeds the protocol choice from the selected device's type.
                PrintProtocol = Printer.Type;
                Printer.Port = selectedPrinter.PrinterPort;
            }

            // Any port other than PDF or OS forces the Paragon format, which in turn shows the
            // Paragon settings.
            if (Printer.Port.NotIn(PrinterPort.PDF, PrinterPort.OS))
            {
                Printer.Format = PrintFormat.Paragon;
            }
        }

        private void RaiseVisibilityOfPrinterDependentProperties()
        {
            RaisePropertyChanged(nameof(IsPrintProtocolVisible));
            RaisePropertyChanged(nameof(AreNetworkSettingsVisible));
            RaisePropertyChanged(nameof(IsPrintFormatSettingsVisible));
            RaisePropertyChanged(nameof(AreSharedSettingsVisible));
            RaisePropertyChanged(nameof(IsPdfDirectPrintWarningVisible));
            RaisePropertyChanged(nameof(AreParagonRelatedSettingsVisible));
        }

        public override async Task ExecuteSaveViewModelState()
        {
            // Saving runs busy, as the scanner details do; a busy form counts as dirty.
            using var doWithBusyAction = DoWithBusyAction();

            // Closes the keyboard first. An unchanged form just navigates back, with no save and
            // no event.
            DependencyService.Get<IApplicationService>().DismissKeyboard();
            if (!IsFormDirty)
            {
                await NavigationService.NavigateBackAsync();
                return;
            }

            var message = new StringBuilder();
            // Both validators add to the same builder and combine flags with bitwise OR. Each one
            // checks only its own address, so at most one of them adds anything. For example, a
            // bad TCP IP and a bad port give two lines and SelectedPrinterIp |
            // SelectedPrinterTcpPort.
            var invalidValue = HardwareSettingsInvalidValue.None;

            (message, invalidValue) = ValidateTcpSettings(message, invalidValue);
            (message, invalidValue) = ValidateSambaSettings(message, invalidValue);

            // Problems do not block saving by themselves. A true dialog result stores the flags
            // and stays on the page, and any other result saves the printer as it is.
            if (message.Length > 0)
            {
                bool result = await DependencyService.Get<IDialogService>().ShowDialogAsync(
                    Printer == null
                    ? Strings.SaveNewPrinterQuestion
                    : Strings.SavePrinterSettingsQuestion,
                    message.ToString(),
                    Strings.Cancel,
                    Strings.Save);
                if (result)
                {
                    HardwareSettingsInvalidValue = invalidValue;
                    return;
                }
            }

            // The event is published after the repository write and before navigating back.
            UpdateOrInsertPrinter();
            EventSystem.Publish<HardwareSettingsChangedEvent>();

            // The printer tab adds or refreshes the saved printer in its list.
            await NavigationService.NavigateBackAsync(new NavigationParameters { { NavigationParameterName.PrinterWasCreatedOrUpdated, Printer.Id } });
        }

        protected override bool CanExecuteSaveViewModelState()
        {
            // Combines the read-only check with the base class's conditions.
            return IsEditable &&
                   base.CanExecuteSaveViewModelState();
        }

        private (StringBuilder, HardwareSettingsInvalidValue) ValidateTcpSettings(StringBuilder message, HardwareSettingsInvalidValue invalidValue)
        {
            if (Printer.MacAddress == "TcpMacAddress")
            {
                // The error text includes the IP as entered.
                if (!NetValidationUtils.IsIpAdress(Printer.Ip))
                {
                    message.ExtendText(
                        string.Format(global::Velsara.Print.Resources.Strings.WrongFormatOfPrinterIp, Printer.Ip));
                    invalidValue |= HardwareSettingsInvalidValue.SelectedPrinterIp;
                }
                if (!NetValidationUtils.IsPort(Printer.TcpPort))
                {
                    message.ExtendText(Strings.PrinterTcpPortOutOfRange);
                    invalidValue |= HardwareSettingsInvalidValue.SelectedPrinterTcpPort;
                }
            }

            return (message, invalidValue);
        }

        private (StringBuilder, HardwareSettingsInvalidValue) ValidateSambaSettings(StringBuilder message, HardwareSettingsInvalidValue invalidValue)
        {
            if (Printer.MacAddress == "SmbMacAddress")
            {
                if (string.IsNullOrWhiteSpace(Printer.SmbServer))
                {
                    message.ExtendText(Strings.EnterPrintServer);
                    invalidValue |= HardwareSettingsInvalidValue.SelectedPrinterSmbServer;
                }
                if (string.IsNullOrWhiteSpace(Printer.SmbShare))
                {
                    message.ExtendText(Strings.EnterShareName);
                    invalidValue |= HardwareSettingsInvalidValue.SelectedPrinterSmbShare;
                }
                // A domain or a password without a user name sets the same SelectedPrinterSmbUser
                // flag, and both messages can appear together.
                if (!string.IsNullOrWhiteSpace(Printer.SmbDomain) &&
                    string.IsNullOrWhiteSpace(Printer.SmbUser))
                {
                    message.ExtendText(Strings.IfDomainThenUserName);
                    invalidValue |= HardwareSettingsInvalidValue.SelectedPrinterSmbUser;
                }
                if (!string.IsNullOrWhiteSpace(Printer.SmbPassword) &&
                    string.IsNullOrWhiteSpace(Printer.SmbUser))
                {
                    message.ExtendText(Strings.IfPasswordThenUserName);
                    invalidValue |= HardwareSettingsInvalidValue.SelectedPrinterSmbUser;
                }
            }

            return (message, invalidValue);
        }

        private void UpdateOrInsertPrinter()
        {
            // The edited protocol is copied into Type only while the protocol choice is visible.
            // Otherwise Type keeps the value taken from the device.
            if (IsPrintProtocolVisible)
            {
                Printer.Type = PrintProtocol;
            }

            if (isBeingEdited)
            {
                PrinterRepository.Update(Printer);
            }
            else
            {
                PrinterRepository.Insert(Printer);
            }
        }

        private void SetPrinterInfoList()
        {
            // Replaces the whole list with a synchronous search. Results merged earlier from the
            // async searches are not kept.
            PrinterInfoList = AlredorDependencyContainerProvider.Container.Resolve<IPrintService>().SearchPrinters(true, true);
        }

        private async Task SearchBlePrintersAsync()
        {
            try
            {
                // Any failure is logged and swallowed, so initialization goes on and the list
                // stays as it was.
                var pmInfoList = (await AlredorDependencyContainerProvider.Container.Resolve<IPrintService>().SearchBlePrinters()).ToList();
                PrinterInfoList = PrinterHelper.MergeWithFoundPrinters(PrinterInfoList, pmInfoList);
            }
            catch (Exception e)
            {
                ExceptionService.LogException(e);
            }
        }

        private async Task SearchBluetoothPrintersAsync()
        {
            try
            {
                // Same pattern as the BLE search: merge on success, log on failure.
                var pmInfoList = (await AlredorDependencyContainerProvider.Container.Resolve<IPrintService>().SearchBluetoothPrinters()).ToList();
                PrinterInfoList = PrinterHelper.MergeWithFoundPrinters(PrinterInfoList, pmInfoList);
            }
            catch (Exception e)
            {
                ExceptionService.LogException(e);
            }
        }

        private async Task SearchUsbPrintersAsync()
        {
            try
            {
                // Uses the system printer search for the USB step, with the same merge-or-log
                // handling.
                var pmInfoList = (await AlredorDependencyContainerProvider.Container.Resolve<IPrintService>().SearchSystemPrinters()).ToList();
                PrinterInfoList = PrinterHelper.MergeWithFoundPrinters(PrinterInfoList, pmInfoList);
            }
            catch (Exception e)
            {
                ExceptionService.LogException(e);
            }
        }

        protected override async Task ExecuteCancelEdit()
        {
            // Leaves the page without writing to the repository.
            await NavigationService.NavigateBackAsync();
        }

        #endregion

        #region Page-lifecycle handling methods

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // The "IsPrinterBeingEdited" parameter carries the printer's Guid id, and the cast
            // throws for any other type. Assigning Printer subscribes to it and raises the flags.
            if (parameters.ContainsKey("IsPrinterBeingEdited"))
            {
                var printerId = (Guid)parameters["IsPrinterBeingEdited"];
                Printer = PrinterRepository.Get(printerId);
                isBeingEdited = true;
            }
            else
            {
                // Without that parameter a new printer is created and will be inserted on save.
                Printer = PrinterHelper.GetNewPrinter();
            }
            // PrintProtocol is seeded from the printer's Type, here and on a device change. It is
            // copied back into Printer on save while the protocol choice is visible.
            PrintProtocol = Printer.Type;
        }

        #endregion
    }
}
