/*
 * Runs the shared message-sending forms. The constructor creates a data container of the given
 * type and initializes it from the active company and its settings. It then listens to the
 * container's property changes through a weak handler, so the send command's enabled state is
 * re-checked as the user types. Sending resolves a service for the container type, initializes it
 * with the container and awaits the send. On success it navigates back and shows a notification;
 * any failure becomes an error dialog. IsBusy blocks the command while a send runs and is passed
 * on to IBusyFlagSupport listeners.
 */
using System;
using System.ComponentModel;
using ralsaLio.Events.WeakEvents;
using ralsaLio.Navigation;
using ralsaLio.Providers;
using ralsaLio.Resources;
using ralsaLio.ServiceBox;
using ralsaLio.ServiceBox.Data;
using ralsaLio.ServiceBox.Service;
using ralsaLio.Services;
using ralsaLio.Utils;
using ralsaLio.ViewModels.Helpers;
using ralsaLio.ViewModels.Interfaces;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using Velsara.Common.Extensions;
using Xamarin.Forms;

namespace ralsaLio.ViewModels.SendMessage
{
    /// <summary>
    /// The new() constraint lets the constructor build the container itself, so derived classes
    /// only supply Title and FormInstruction.
    /// </summary>
    public abstract class SendMessageViewModelBase<TMessageDataContainer> : BindableBase, ISendMessageViewModel,
        IBusyFlagSupport, IViewModelWithNavigationService
        where TMessageDataContainer : ServiceBoxDataContainerBase, new()
    {
        public abstract string Title { get; }
        public abstract string FormInstruction { get; }

        
        public INavigationService NavigationService { get; }

        /// <summary>
        /// Resolved on first read and cached in the field below.
        /// </summary>
        public ILinkCommandProvider LinkCommandProvider =>
            linkCommandProvider ?? (linkCommandProvider = ContainerProvider.Resolve<ILinkCommandProvider>());

        /// <summary>
        /// Holds the handler delegate given to the weak event aggregator for as long as the view
        /// model lives.
        /// </summary>
        private readonly Action<object, PropertyChangedEventArgs> dataContainerPropertyChangedAction;
        private ILinkCommandProvider linkCommandProvider;

        protected SendMessageViewModelBase(INavigationService navigationService)
        {
            NavigationService = navigationService;

            this.DataContainer = new TMessageDataContainer();
            // Initialize runs before the handler is attached, so any property changes it raises
            // never reach OnDataContainerPropertyChanged.
            this.DataContainer.Initialize(CompanyCacheProvider.ActiveCompany, CompanyCacheProvider.Settings);

            dataContainerPropertyChangedAction = OnDataContainerPropertyChanged;

            this.DataContainer.PropertyChanged += WeakRefEventAggregator.AddHandler<PropertyChangedEventHandler>(
                this.DataContainer, dataContainerPropertyChangedAction);
        }

        private void OnDataContainerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the four fields read by CanExecuteSendData re-query the command; other property
            // changes skip that.
            if (e.PropertyName.In(nameof(ServiceBoxDataContainerBase.Name), nameof(ServiceBoxDataContainerBase.Email),
                nameof(ServiceBoxDataContainerBase.Subject), nameof(ServiceBoxDataContainerBase.Message)))
            {
                ((Prism.Commands.DelegateCommandBase) this.SendDataCommand).RaiseCanExecuteChanged();
            }

            // An Email change can flip IsEmailValidationErrorVisible even when IsEmailValid stays
            // the same, because that property also reads the raw Email text.
            switch (e.PropertyName)
            {
                case nameof(ServiceBoxDataContainerBase.Email):
                    RaisePropertyChanged(nameof(IsEmailValidationErrorVisible));
                    break;
            }
        }

        #region Properties 

        private bool isBusy;
        public bool IsBusy
        {
            get => this.isBusy;
            set
            {
                if (this.isBusy != value)
                {
                    this.isBusy = value;
                    RaisePropertyChanged(nameof(IsBusy));
                    // The send command follows IsBusy through ObservesProperty; this call also
                    // notifies IBusyFlagSupport listeners.
                    this.RaiseIsFormBusyChanged();
                }
            }
        }

        private string busyMessage;
        public string BusyMessage
        {
            get => this.busyMessage;
            set
            {
                if (this.busyMessage != value)
                {
                    this.busyMessage = value;
                    RaisePropertyChanged(nameof(BusyMessage));
                }
            }
        }

        public TMessageDataContainer DataContainer { get; }
        ServiceBoxDataContainerBase ISendMessageViewModel.DataContainer => this.DataContainer;

        private bool isEmailValid;
        /// <summary>
        /// A change refreshes the colour, the error flag and the send command's enabled state
        /// together.
        /// </summary>
        public bool IsEmailValid
        {
            get => this.isEmailValid;
            set
            {
                if (this.isEmailValid != value)
                {
                    this.isEmailValid = value;
                    RaisePropertyChanged(nameof(IsEmailValid));
                    RaisePropertyChanged(nameof(EmailColor));
                    RaisePropertyChanged(nameof(IsEmailValidationErrorVisible));
                    this.SendDataCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public Color EmailColor => this.IsEmailValid ? Color.Black : Color.Red;

        /// <summary>
        /// The error stays hidden while the field is empty. For example, Email "" with IsEmailValid
        /// false gives false, while "a@" with IsEmailValid false gives true.
        /// </summary>
        public bool IsEmailValidationErrorVisible =>
            this.IsEmailValid == false && string.IsNullOrEmpty(this.DataContainer.Email) == false;
        #endregion

        #region SendCommand 

        private DelegateCommand sendDataCommand;
        /// <summary>
        /// Created on first read. ObservesProperty re-runs CanExecuteSendData whenever IsBusy
        /// raises PropertyChanged.
        /// </summary>
        public DelegateCommand SendDataCommand =>
            sendDataCommand ?? (sendDataCommand = new DelegateCommand(ExecuteSendDataCommand, CanExecuteSendData)
                .ObservesProperty(() => IsBusy));

        /// <summary>
        /// As an async void command handler it has no awaiting caller, so all exceptions are
        /// handled here. A ServiceBoxException shows its own message; any other exception is logged
        /// and replaced by a generic failure text.
        /// </summary>
        private async void ExecuteSendDataCommand()
        {
            this.BusyMessage = Strings.MessageSending;
            // Setting IsBusy disables the command, so a second tap cannot start a parallel send.
            IsBusy = true;
            try
            {
                var serviceBoxService = ContainerProvider.Resolve<IServiceBoxService<TMessageDataContainer>>();
                serviceBoxService.Initialize(DataContainer);
                await serviceBoxService.SendData();

                // Navigation back happens only after SendData completes without throwing, and the
                // success notification follows it.
                await this.NavigationService.NavigateBackAsync();
                DependencyService.Get<IDialogService>().ShowNotification(Strings.ServiceBoxSuccess);
            }
            catch (ServiceBoxException e)
            {
                await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Error,
                    e.Message, Strings.Ok);
            }
            catch (Exception e)
            {
                ExceptionService.LogException(e);
                await DependencyService.Get<IDialogService>()
                    .ShowDialogAsync(Strings.Error, Strings.ServiceBoxFailed,
                        Strings.Ok);
            }
            finally
            {
                // Runs after success and after either catch, re-enabling the command and clearing
                // the busy text.
                IsBusy = false;
                this.BusyMessage = string.Empty;
            }
        }

        /// <summary>
        /// Whitespace-only Name, Subject or Message counts as missing. The email check relies on
        /// the IsEmailValid flag, not on the raw text.
        /// </summary>
        private bool CanExecuteSendData()
        {
            return this.IsBusy == false && this.DataContainer != null &&
                   string.IsNullOrWhiteSpace(DataContainer.Name) == false &&
                   IsEmailValid &&
                   string.IsNullOrWhiteSpace(DataContainer.Subject) == false &&
                   string.IsNullOrWhiteSpace(DataContainer.Message) == false;
        }
        #endregion


        #region IBusyFlagSupport

        public bool IsFormBusy => IsBusy;

        public event PropertyChangedEventHandler IsFormBusyChanged;
        public void RaiseIsFormBusyChanged()
        {
            IsFormBusyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(this.IsFormBusy)));
        }

        #endregion
    }
}
