/*
 * Drives a contact form that sends a ServiceBoxDataContainer, built from the cached active company
 * and settings, through ServiceBoxService. Edits to the container reach
 * OnServiceBoxDataPropertyChanged through a WeakRefEventAggregator handler, which re-checks
 * whether SendDataCommand may run. Sending sets IsBusy, which disables the command and raises
 * IsFormBusyChanged. On success the page navigates back and then shows a notification; on failure
 * it shows a dialog. This class never assigns IsEmailValid itself, yet that public flag drives the
 * email color, the error text and the send command.
 */
using ralsaLio.Events.WeakEvents;
using ralsaLio.Providers;
using ralsaLio.Utils;
using ralsaLio.Services;
using ralsaLio.Services.Browser;
using ralsaLio.ViewModels.Interfaces;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using Velsara.Common.Extensions;
using System;
using System.ComponentModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using ralsaLio.ServiceBox;

namespace ralsaLio.ViewModels
{
    public class ServiceBoxPageViewModel : BindableBase, IBusyFlagSupport
    {
        /// <summary>
        /// Held in a field so the delegate given to WeakRefEventAggregator stays reachable for the
        /// whole life of the view model, not just during the constructor.
        /// </summary>
        private readonly Action<object, PropertyChangedEventArgs> serviceBoxDataPropertyChangedAction;

        private bool isBusy;
        private string busyMessage;

        private bool isEmailValid;

        private DelegateCommand sendDataCommand;
        private DelegateCommand<string> linkCommand;

        private INavigationService NavigationService { get; }

        public bool IsBusy
        {
            get => isBusy;
            set
            {
                if (isBusy != value)
                {
                    isBusy = value;
                    RaisePropertyChanged();
                    // Also raises IsFormBusyChanged, because IsFormBusy only mirrors IsBusy and
                    // has no change notice of its own.
                    RaiseIsFormBusyChanged();
                }
            }
        }

        public string BusyMessage
        {
            get => busyMessage;
            set
            {
                if (busyMessage != value)
                {
                    busyMessage = value;
                    RaisePropertyChanged();
                }
            }
        }

        public ServiceBoxDataContainer ServiceBoxData { get; }

        public bool AttachDatabase { get; set; }

        public bool ExistsCompany { get; }

        public bool IsEmailValid
        {
            get => isEmailValid;
            set
            {
                if (isEmailValid != value)
                {
                    isEmailValid = value;
                    RaisePropertyChanged();
                    RaisePropertyChanged(nameof(EmailColor));
                    RaisePropertyChanged(nameof(IsEmailValidationErrorVisible));
                    // Validity is part of CanExecuteSendData, so the send button has to be
                    // re-checked here.
                    SendDataCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public Color EmailColor => IsEmailValid ? Color.Black : Color.Red;

        /// <summary>
        /// Shows the error only once something has been typed. For example, an empty email with
        /// IsEmailValid false gives false, so a blank form shows no error.
        /// </summary>
        public bool IsEmailValidationErrorVisible => !IsEmailValid && !String.IsNullOrEmpty(ServiceBoxData.Email);

        public ServiceBoxPageViewModel(INavigationService navigationService)
        {
            NavigationService = navigationService;

            ServiceBoxData = new ServiceBoxDataContainer(CompanyCacheProvider.ActiveCompany, CompanyCacheProvider.Settings);

            serviceBoxDataPropertyChangedAction = OnServiceBoxDataPropertyChanged;

            ServiceBoxData.PropertyChanged += WeakRefEventAggregator.AddHandler<PropertyChangedEventHandler>(ServiceBoxData, serviceBoxDataPropertyChangedAction);

            // Computed once at construction and never notified again, so a later change of the
            // active company is not reflected.
            ExistsCompany = CompanyCacheProvider.ActiveCompany != null;
        }

        private void OnServiceBoxDataPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only these four fields feed CanExecuteSendData; any other container property skips
            // the re-check.
            if (e.PropertyName.In(nameof(ServiceBoxData.Name), nameof(ServiceBoxData.Email), nameof(ServiceBoxData.Subject), nameof(ServiceBoxData.Message)))
            {
                SendDataCommand.RaiseCanExecuteChanged();
            }

            if (e.PropertyName == nameof(ServiceBoxData.Email))
            {
                RaisePropertyChanged(nameof(IsEmailValidationErrorVisible));
            }
        }


        /// <summary>
        /// Created on first use, which can happen from the IsEmailValid setter. ObservesProperty
        /// re-evaluates CanExecute when IsBusy changes, so a second send is blocked while one is
        /// running.
        /// </summary>
        public DelegateCommand SendDataCommand => sendDataCommand ??
            (sendDataCommand = new DelegateCommand(ExecuteSendDataCommand, CanExecuteSendData)
            .ObservesProperty(() => IsBusy));


        /// <summary>
        /// async void, so every exception has to be caught here or it would escape the command.
        /// </summary>
        private async void ExecuteSendDataCommand()
        {
            BusyMessage = Resources.Strings.MessageSending;
            IsBusy = true;
            try
            {
                ServiceBoxService serviceBoxService = new ServiceBoxService(ServiceBoxData, AttachDatabase);
                await serviceBoxService.SendData();

                // The page is popped before the notification, so the notification appears over the
                // previous page.
                await NavigationService.GoBackAsync();

                DependencyService.Get<IDialogService>().ShowNotification(Resources.Strings.ServiceBoxSuccess);

            }
            catch (ServiceBoxException exc)
            {
                await DependencyService.Get<IDialogService>().ShowDialogAsync(Resources.Strings.Error, exc.Message, Resources.Strings.Ok, null);
                return;
            }
            catch (Exception exc)
            {
                ExceptionService.LogException(exc);
                // Unexpected errors are logged and the user sees only a generic failure text,
                // while a ServiceBoxException's own message is shown as is.
                await DependencyService.Get<IDialogService>().ShowDialogAsync(Resources.Strings.Error, Resources.Strings.ServiceBoxFailed, Resources.Strings.Ok, null);
                return;
            }
            finally
            {
                // Runs after the awaited error dialog closes, even after the return in a catch, so
                // the form stays busy while that dialog is open.
                IsBusy = false;
                BusyMessage = String.Empty;
            }
        }

        private bool CanExecuteSendData()
        {
            // Name, Subject and Message must contain non-whitespace text. For example, a Subject
            // of "   " keeps the command disabled.
            return !IsBusy && ServiceBoxData != null && !String.IsNullOrWhiteSpace(ServiceBoxData.Name) && IsEmailValid && !String.IsNullOrWhiteSpace(ServiceBoxData.Subject) && !String.IsNullOrWhiteSpace(ServiceBoxData.Message);
        }

        public DelegateCommand<string> LinkCommand => linkCommand ??
            (linkCommand = new DelegateCommand<string>(ExecuteLink, CanExecuteLink));

        private bool CanExecuteLink(string url)
        {
            return true;
        }

        private async void ExecuteLink(string url)
        {
            // The command parameter is passed through WebLink.Get before opening, so it may be a
            // key rather than a full address.
            string link = WebLink.Get(url);
            await ContainerProvider.Resolve<IBrowserService>().TryOpenBrowser(link);
        }

        public bool IsFormBusy => IsBusy;
        public event PropertyChangedEventHandler IsFormBusyChanged;
        public void RaiseIsFormBusyChanged()
        {
            IsFormBusyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsFormBusy)));
        }
    }
}
