/*
 * View model for the payment terminal tab, reading and writing directly into the parent's
 * Settings. Changing the terminal type or the in-device flag rewrites the IP and port in those
 * settings and raises the properties that depend on them. Two commands, gated by IsBusy and the
 * read-only user service, export the terminal log or test the connection after checking ERC id,
 * IP, port and network access. Saving checks the same three fields, appends messages to the
 * parent's validation text and records failures as combined flags.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ralsaLio.Api.Services;
using ralsaLio.Constants;
using ralsaLio.Models;
using ralsaLio.PaymentTerminals;
using ralsaLio.PaymentTerminals.Log;
using ralsaLio.Providers;
using ralsaLio.Resources;
using ralsaLio.Services;
using ralsaLio.ViewModels.Attributes;
using ralsaLio.ViewModels.BaseViewModels;
using ralsaLio.Views.Hardware.Tabs;
using Prism.Commands;
using Velsara.Common.Extensions;
using Velsara.Common.Services;
using Velsara.Eet;
using Velsara.Terminals;
using Velsara.Terminals.Enums;
using Velsara.Terminals.Utils;
using Xamarin.Forms;

namespace ralsaLio.ViewModels.Hardware.TabPages
{
    [BindViewModelToView(typeof(HardwareTerminalTabPage))]
    public class HardwareTerminalTabPageViewModel : EditableTabPageViewModelBase<HardwarePageViewModel>
    {
        private IEnumerable<ComboListItem> terminalTypes;
        /// <summary>
        /// The loopback address marks a terminal that is integrated in the device itself;
        /// IsTerminalIntegrateInDevice reads and writes this value.
        /// </summary>
        private const string LocalhostIp = "127.0.0.1";
        private DelegateCommand testTerminalConnectionCommand;
        private DelegateCommand exportTerminalLogCommand;

        public IEnumerable<ComboListItem> TerminalTypes => terminalTypes ?? (terminalTypes = Utils.Lists.TerminalTypes());

        private PaymentTerminalTypeEnum? selectedPaymentTerminalType;

        public PaymentTerminalTypeEnum? SelectedPaymentTerminalType
        {
            // Until a value is set, the backing field is seeded from the parent settings on first
            // read.
            get => selectedPaymentTerminalType ?? (selectedPaymentTerminalType = ParentViewModel.Settings.PaymentTerminalType);
            set
            {
                // Null and unchanged values are ignored, so a null selection never reaches the
                // settings.
                if (selectedPaymentTerminalType == value || value == null) return;

                selectedPaymentTerminalType = value;
                ParentViewModel.Settings.PaymentTerminalType = value.Value;

                // The port is reset to the type's default only once settings have loaded; before
                // that, the stored port is kept.
                if (ParentViewModel.IsSettingsLoaded)
                {
                    ParentViewModel.Settings.TerminalPort = TerminalUtils.GetPaymentTerminalDefaultPort(value.Value);
                }

                RaisePropertyChanged(nameof(SelectedPaymentTerminalType));
                // These properties depend on the selected type, so they are re-raised along with
                // it.
                RaisePropertyChanged(nameof(IsTerminalIntegrateInDevice));
                RaisePropertyChanged(nameof(DeviceHasIntegratedTerminal));
            }
        }

        private bool isTerminalIntegrateInDevice;

        public bool IsTerminalIntegrateInDevice
        {
            get => (ParentViewModel.Settings.TerminalIp == LocalhostIp) || isTerminalIntegrateInDevice;
            set
            {
                isTerminalIntegrateInDevice = value;
                // Turning the flag off sets the IP to an empty string rather than a previous
                // address. In both cases the port is reset to the default for the selected type.
                ParentViewModel.Settings.TerminalIp = value ? LocalhostIp : string.Empty;
                ParentViewModel.Settings.TerminalPort = TerminalUtils.GetPaymentTerminalDefaultPort(SelectedPaymentTerminalType.Value);
                RaisePropertyChanged(nameof(IsTerminalIntegrateInDevice));
            }
        }

        /// <summary>
        /// Only the SunmiNexo type on Android counts as having an integrated terminal.
        /// </summary>
        public bool DeviceHasIntegratedTerminal =>
            SelectedPaymentTerminalType == PaymentTerminalTypeEnum.SunmiNexo &&
            Device.RuntimePlatform == Device.Android;

        public DelegateCommand TestTerminalConnectionCommand =>
            testTerminalConnectionCommand ?? (testTerminalConnectionCommand = new DelegateCommand(ExecuteTestTerminalConnectionCommand, CanExecuteTestTerminalConnectionCommand)
                .ObservesProperty(() => IsBusy));

        /// <summary>
        /// Falls back to false when the parent has no settings.
        /// </summary>
        public bool IsTerminaUsed => ParentViewModel.Settings?.IsTerminalUsed ?? false;

        /// <summary>
        /// The service is resolved from the container on every read.
        /// </summary>
        public bool IsEditable => !ContainerProvider
            .Resolve<IReadOnlyUserService>()
            .IsReadOnlyUser;

        public bool IsTerminalEditable => IsEditable && IsTerminaUsed;

        public HardwareTerminalTabPageViewModel(HardwarePageViewModel parentViewModel) : base(parentViewModel)
        {
        }

        public DelegateCommand ExportTerminalLogCommand =>
            exportTerminalLogCommand ?? (exportTerminalLogCommand = new DelegateCommand(ExecuteExportTerminalLogCommand, CanExecuteExportTerminalLogCommand)
                    .ObservesProperty(() => IsBusy));

        private async void ExecuteExportTerminalLogCommand()
        {
            // The disposable from DoWithBusyAction is released when the block exits, including
            // after a caught failure.
            using (DoWithBusyAction())
            {
                try
                {
                    await DependencyService.Get<IPaymentTerminalLogExportService>().Export();
                }
                catch (Exception e)
                {
                    ExceptionService.LogException(e);
                    await DependencyService.Get<IDialogService>().ShowDialogAsync(
                        Strings.Error,
                        e.Message,
                        Strings.Ok);
                }
            }
        }

        /// <summary>
        /// Unlike the connection test, export does not require the terminal to be in use.
        /// </summary>
        private bool CanExecuteExportTerminalLogCommand() => !IsBusy && IsEditable;

        private bool CanExecuteTestTerminalConnectionCommand() => !IsBusy && IsEditable && IsTerminaUsed;

        private async void ExecuteTestTerminalConnectionCommand()
        {
            // IsBusy is set by hand here, and the command observes it, so CanExecute turns false
            // while the test runs.
            BusyMessage = Strings.ConnectionTest;
            IsBusy = true;

            try
            {
                // Checks run in the order ERC id, IP, port, network. The first failure shows its
                // dialog and returns, and the finally block still clears IsBusy.
                if (!TerminalUtils.IsErcIdentificationValid(ParentViewModel.Settings.TerminalErcId))
                {
                    await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Error, Strings.WrongFormatOfTerminalErcId, Strings.Ok);
                    return;
                }

                if (!NetValidationUtils.IsIpAdress(ParentViewModel.Settings.TerminalIp))
                {
                    await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Error,
                        string.Format(Strings.WrongFormatOfTerminalIp, ParentViewModel.Settings.TerminalIp), Strings.Ok);
                    return;
                }

                if (!NetValidationUtils.IsPort(ParentViewModel.Settings.TerminalPort))
                {
                    await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Error, Strings.PortOutOfRange, Strings.Ok);
                    return;
                }

                if (Xamarin.Essentials.Connectivity.NetworkAccess == Xamarin.Essentials.NetworkAccess.None)
                {
                    await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Error, Strings.NoNetworkConnection, Strings.Ok);
                    return;
                }

                var terminalService = new TerminalService(new TerminalSettings(ParentViewModel.Settings),
                    ContainerProvider.Resolve<IPaymentTerminalLogService>().LogData);

                var result = await terminalService.TestConnection();

                var title = Strings.Notification;
                var message = Strings.TerminalTestConnectionSuccess;

                // A timeout counts as a failure whatever Success reports.
                if (result.Timeouted || !result.Success)
                {
                    title = Strings.Warning;
                    message = Strings.TerminalTestConnectionFailed;
                }
                await DependencyService.Get<IDialogService>().ShowDialogAsync(title, message, Strings.Ok);
                return;
            }
            catch (Exception e)
            {
                // Any exception from building the service or testing is logged and reported as a
                // failed test, without its message.
                ExceptionService.LogException(e);
                await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Error, Strings.TerminalTestConnectionFailed, Strings.Ok);
            }
            finally
            {
                IsBusy = false;
            }
        }

        protected override Task ExecuteInitializeViewModel()
        {
            return Task.CompletedTask;
        }

        public override Task ExecuteSaveViewModelState()
        {
            // The parent's flags are reset to None first, so flags from an earlier save do not
            // carry over.
            var errors = HardwareSettingsInvalidValue.None;
            ParentViewModel.HardwareSettingsInvalidValue = errors;

            // Fields are checked only when the terminal is in use; otherwise the flags stay None.
            if (ParentViewModel.Settings.IsTerminalUsed)
            {
                if (!TerminalUtils.IsErcIdentificationValid(ParentViewModel.Settings.TerminalErcId))
                {
                    ParentViewModel.ValidationMessage.ExtendText(Strings.WrongFormatOfTerminalErcId);
                    // Errors accumulate as flags; for example, a bad IP and a bad port give
                    // TerminalIp | TerminalPort.
                    errors |= HardwareSettingsInvalidValue.TerminalErcId;
                }
                if (!NetValidationUtils.IsIpAdress(ParentViewModel.Settings.TerminalIp))
                {
                    ParentViewModel.ValidationMessage.ExtendText(string.Format(Strings.WrongFormatOfTerminalIp, ParentViewModel.Settings.TerminalIp));
                    errors |= HardwareSettingsInvalidValue.TerminalIp;
                }
                if (!NetValidationUtils.IsPort(ParentViewModel.Settings.TerminalPort))
                {
                    ParentViewModel.ValidationMessage.ExtendText(Strings.PortOutOfRange);
                    errors |= HardwareSettingsInvalidValue.TerminalPort;
                }
            }
            // ValidationMessage is not cleared here, so text already in it also counts. The flags
            // are written back only when the message is non-empty.
            if (ParentViewModel.ValidationMessage.Length > 0)
            {
                ParentViewModel.HardwareSettingsInvalidValue = errors;
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// IsTerminalEditable is computed and has no setter, so this lets other code refresh
        /// bindings to it.
        /// </summary>
        public void RaiseIsTerminalEditablePropertyChanged()
        {
            RaisePropertyChanged(nameof(IsTerminalEditable));
        }
    }
}
