/*
 * Drives login to the MPH server, including an optional two-factor step. The view switches between
 * a password form and a control code form. The login itself runs in LoginToMph and
 * VerifyTwoFactorAuthenticationCode, called on this view model. The public methods here load
 * synchronization info, supply the user name and password, switch forms and finish the login.
 * FinishLogin checks the device assignment, then saves the logged user and the per-unit
 * credentials and resets navigation to the cash box page.
 */
using System;
using System.Threading.Tasks;
using ralsaLio.Api;
using ralsaLio.Api.Services;
using ralsaLio.Api.Services.ApiServices.Interfaces;
using ralsaLio.Models;
using ralsaLio.MultiUnitSupport;
using ralsaLio.Navigation;
using ralsaLio.Providers;
using ralsaLio.Resources;
using ralsaLio.SecureStorage;
using ralsaLio.SecureStorage.ServerCredentials;
using ralsaLio.Services;
using ralsaLio.Utils;
using ralsaLio.ViewModels.BaseViewModels;
using ralsaLio.ViewModels.Extensions;
using ralsaLio.ViewModels.Helpers;
using ralsaLio.ViewModels.Interfaces;
using ralsaLio.Xml;
using Prism.Commands;
using Prism.Navigation;

namespace ralsaLio.ViewModels
{
    public class LoginPageViewModel : ViewModelWithChangeCompanyUnitSupportBase, ICustomApiUrlViewModel, IMphLoginViewModel
    {
        #region Properties

        private IApiAuthenticationService authenticationService;
        /// <summary>
        /// Resolved from the container on first access and cached afterwards.
        /// </summary>
        public IApiAuthenticationService AuthenticationService => authenticationService ?? (authenticationService = ContainerProvider.Resolve<IApiAuthenticationService>());

        private string mphUserName;
        public string MphUserName 
        { 
            get => mphUserName;
            set
            {
                if (mphUserName == value)
                {
                    return;
                }

                mphUserName = value;
                RaisePropertyChanged(nameof(MphUserName));
            }
        }

        private string password;
        public string Password
        {
            get => password;
            set
            {
                if (password == value)
                {
                    return;
                }

                password = value;
                RaisePropertyChanged(nameof(Password));
            }
        }

        public bool IsLoginFocused => true;

        /// <summary>
        /// Set by InitializeLogin. FinishLogin, SaveMphCredentials and GetUserName all dereference
        /// it, so they need InitializeLogin to have run first.
        /// </summary>
        protected SynchronizationInfo SynchronizationInfo { get; set; }


        // Two factor authentication properties
        private bool showPasswordForm;
        /// <summary>
        /// Every place that switches forms sets this and ShowControlCodeForm to opposite values, so
        /// only one form is visible at a time.
        /// </summary>
        public bool ShowPasswordForm
        {
            get => showPasswordForm;
            set
            {
                if (showPasswordForm == value)
                {
                    return;
                }

                showPasswordForm = value;
                RaisePropertyChanged(nameof(ShowPasswordForm));
            }
        }

        private bool showControlCodeForm;
        public bool ShowControlCodeForm
        {
            get => showControlCodeForm;
            set
            {
                if (showControlCodeForm == value)
                {
                    return;
                }

                showControlCodeForm = value;
                RaisePropertyChanged(nameof(ShowControlCodeForm));
            }
        }

        private string controlCode;
        public string ControlCode
        {
            get => controlCode;
            set
            {
                if (controlCode == value)
                {
                    return;
                }

                controlCode = value;
                RaisePropertyChanged(nameof(ControlCode));
            }
        }

        private string twoStepResultMsg;
        public string TwoStepResultMsg
        {
            get => twoStepResultMsg;
            set
            {
                if (twoStepResultMsg == value)
                {
                    return;
                }

                twoStepResultMsg = value;
                RaisePropertyChanged(nameof(TwoStepResultMsg));
            }
        }

        public TwoFactorType TwoFactorType { get; set; }

        private ICustomApiUrlViewModelHelper customApiUrlHelper;
        public ICustomApiUrlViewModelHelper CustomApiUrlHelper => customApiUrlHelper ?? (customApiUrlHelper = ContainerProvider.Resolve<ICustomApiUrlViewModelHelper>());

        #endregion

        public LoginPageViewModel(INavigationService navigationService)
            : base(navigationService)
        {
        }

        #region Commands

        private DelegateCommand connectToMphCommand;
        /// <summary>
        /// Enabled only when the password is non-empty and the view model is not busy. Observing
        /// Password updates the button as the user types, and the user name is not checked here.
        /// </summary>
        public DelegateCommand ConnectToMphCommand => connectToMphCommand ?? (connectToMphCommand = new DelegateCommand(ExecuteConnectToMphCommand, CanExecuteConnectToMphCommand)
                                                                        .ObservesProperty(() => Password)
                                                                        .ObservesProperty(() => IsBusy));

        private async void ExecuteConnectToMphCommand()
        {
            using (DoWithBusyAction())
            {
                await this.LoginToMph();
            }
        }

        private bool CanExecuteConnectToMphCommand() => !string.IsNullOrEmpty(Password) && !IsBusy;


        private DelegateCommand connectToMphControlCodeCommand;
        /// <summary>
        /// Only the busy state gates this command; an empty control code still lets it run.
        /// </summary>
        public DelegateCommand ConnectToMphControlCodeCommand => connectToMphControlCodeCommand ?? (connectToMphControlCodeCommand = new DelegateCommand(ExecuteConnectToMphControlCodeCommand, CanExecuteConnectToMphControlCodeCommand)
                                                                                                        .ObservesProperty(() => IsBusy));

        private async void ExecuteConnectToMphControlCodeCommand()
        {
            using (DoWithBusyAction())
            {
                await this.VerifyTwoFactorAuthenticationCode();
            }
        }

        private bool CanExecuteConnectToMphControlCodeCommand() => !IsBusy;

        private DelegateCommand showPasswordFormCommand;
        public DelegateCommand ShowPasswordFormCommand => showPasswordFormCommand ?? (showPasswordFormCommand = new DelegateCommand(ExecuteShowPasswordFormCommand, CanExecuteShowPasswordFormCommand)
            .ObservesProperty(() => IsBusy));

        /// <summary>
        /// Returns from the control code step to the password form.
        /// </summary>
        private void ExecuteShowPasswordFormCommand()
        {
            ShowPasswordForm = true;
            ShowControlCodeForm = false;
        }

        private bool CanExecuteShowPasswordFormCommand() => !IsBusy;


        #endregion

        public void SetPageElementsVisibilityForTwoFactorAuthentication()
        {
            ShowPasswordForm = false;
            ShowControlCodeForm = true;
        }

        public async Task FinishLogin()
        {
            var deviceAssignmentService = ContainerProvider.Resolve<IDeviceAssignmentService>();
            // Initialization with the synchronization info and the active company name must come
            // before the assignment check below.
            deviceAssignmentService.Initialize(SynchronizationInfo, CompanyCacheProvider.ActiveCompany.CompanyNameWithAffix);

            // If the device cannot be assigned, the view goes back to the password form and
            // nothing is saved or navigated.
            if (!await deviceAssignmentService.CheckCurrentDeviceAssignmentAndTryAssignIfNeeded())
            {
                ShowPasswordForm = true;
                ShowControlCodeForm = false;
                return;
            }

            // The saves run before navigation, so the user and credentials are stored before the
            // absolute URI replaces the page stack.
            await AuthenticationService.SaveLoggedUserToApplicationProperty();
            await SaveMphCredentials();
            await RedirectToCashBoxPage();
        }

        private async Task SaveMphCredentials()
        {
            // With no active company id the credentials are not stored, but FinishLogin still
            // redirects to the cash box page.
            if (!ActiveCompanyProvider.GetActiveCompanyId().HasValue)
            {
                return;
            }

            // Credentials are keyed by the active company unit id. The user name comes from
            // SynchronizationInfo, not the bound MphUserName, and the password is the one typed.
            var mphServerCredentials = new MphServerCredentials()
            {
                CompanyUnitId = ContainerProvider.Resolve<IActiveCompanyUnitCache>().ActiveCompanyUnit.Id,
                UserName = SynchronizationInfo.MphUserName,
                Password = Password

            };
            await ContainerProvider.Resolve<ISecureStorageService>().SaveMphServerCredentialsAsync(mphServerCredentials);
        }

        private async Task RedirectToCashBoxPage()
        {
            await NavigationService.NavigateToAsync("/RootPage/NavigationMenu/CashBoxPage");
        }

        public async Task InitializeLogin()
        {
            SynchronizationInfo = await SynchronizationHelper.GetSynchronizationInfoAsync();
        }

        /// <summary>
        /// The two-factor step needs no setup here, so an already completed task is returned.
        /// </summary>
        public Task InitializeTwoFactorVerification()
        {
            return Task.CompletedTask;
        }

        public string GetUserName()
        {
            // Reads from SynchronizationInfo, which is null until InitializeLogin has run, so
            // calling this earlier throws.
            return SynchronizationInfo.MphUserName;
        }

        public string GetPassword()
        {
            return Password;
        }

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // Each arrival shows the password form again; ShowControlCodeForm is not reset here.
            ShowPasswordForm = true;
            // Prefills the user name saved for the active unit; it stays empty if no credentials have
            // been stored yet.
            MphUserName = (await ContainerProvider.Resolve<ISecureStorageService>().LoadMphServerCredentialsAsync(ContainerProvider.Resolve<IActiveCompanyUnitCache>().ActiveCompanyUnit.Id))?.UserName;
        }
    }
}
