/*
 * Runs the first-start setup page, where the user creates the first company in one of three ways,
 * chosen through SelectedSyncType: importing a package file (or creating a test company), syncing
 * with a server (MServer), or logging in to an account and syncing a chosen company (MPohoda). The
 * Show* flags decide which panel of the page is visible, and the Show*Com methods and GoBackCom
 * switch between these panels. Each path ends in StartInit, StartSync or ExecuteConnectToMPohoda.
 * These share SynchronizationInfo, the static ResultMessage text and IsBusy, and IsBusy gates the
 * commands. On success ShowResult replaces the root page's detail and pushes a result page. On
 * failure the collected message goes to SynchronizationResultPage through the navigation service.
 * For MPohoda, CanLoadCompanies is reset by InitializeLogin or InitializeTwoFactorVerification and
 * set by FinishLogin, and it decides whether the company list is loaded after each login step.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ralsaLio.Api;
using ralsaLio.Api.Models;
using ralsaLio.Api.Services;
using ralsaLio.Api.Services.ApiServices.Interfaces;
using ralsaLio.AppCenter;
using ralsaLio.AppCenter.Params.Event;
using ralsaLio.Constants;
using ralsaLio.Events;
using ralsaLio.ExceptionHandling;
using ralsaLio.ExceptionHandling.Extensions;
using ralsaLio.Exceptions;
using ralsaLio.License.ProgramFlowDirectives;
using ralsaLio.License.Services;
using ralsaLio.Models;
using ralsaLio.Providers;
using ralsaLio.Repositories;
using ralsaLio.Resources;
using ralsaLio.Services;
using ralsaLio.Utils;
using ralsaLio.ViewModels.Extensions;
using ralsaLio.ViewModels.Helpers;
using ralsaLio.ViewModels.Interfaces;
using ralsaLio.Views;
using ralsaLio.Xml;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using Xamarin.Forms;


namespace ralsaLio.ViewModels
{
    /// <summary>
    /// Besides the page state, the class implements IBusyFlagSupport through IsFormBusy and
    /// IsFormBusyChanged, ICustomApiUrlViewModel through CustomApiUrlHelper, and IMphLoginViewModel
    /// through the credential getters and the Initialize/Finish login callbacks.
    /// </summary>
    public class InitPageViewModel : BindableBase, IBusyFlagSupport, ICustomApiUrlViewModel, IMphLoginViewModel
    {
        protected readonly INavigationService NavigationService;
        protected readonly CompanyRepository CompanyRepository;
        protected readonly SettingsRepository SettingsRepository;

        /// <summary>
        /// Resolved from the container on first access and cached in the field below, so every
        /// later call uses the same service instance.
        /// </summary>
        public IApiAuthenticationService AuthenticationService => authenticationService ?? (authenticationService = ContainerProvider.Resolve<IApiAuthenticationService>());

        private IApiAuthenticationService authenticationService;

        /// <summary>
        /// Collects everything the sync paths need (customer id, identification number or key, cash
        /// box name, server address and port, account credentials, device id). The constructor
        /// seeds it, and the identification-type setter clears fields in it.
        /// </summary>
        public SynchronizationInfo SynchronizationInfo { get; set; }

        private string keyCandidate;

        /// <summary>
        /// Raw text typed for the unit key. It is parsed into a Guid only in
        /// ExecuteConnectToServer, and switching to identification-number mode sets it to null.
        /// </summary>
        public string KeyCandidate
        {
            get => keyCandidate;
            set
            {
                if(keyCandidate != value)
                {
                    keyCandidate = value;
                    RaisePropertyChanged();
                }
            }
        }

        private bool isBusy;

        /// <summary>
        /// Besides notifying bindings, the setter raises IsFormBusyChanged and re-queries
        /// CanExecute on four commands so their buttons enable and disable with the busy state.
        /// ShowHelpPageCommand follows this property through ObservesProperty instead.
        /// </summary>
        public bool IsBusy
        {
            get => isBusy;
            set
            {
                if (isBusy != value)
                {
                    isBusy = value;
                    RaisePropertyChanged();
                    RaiseIsFormBusyChanged();
                    CreateTestCompanyCommand.RaiseCanExecuteChanged();
                    LoadPackageCommand.RaiseCanExecuteChanged();
                    ConnectToServerCommand.RaiseCanExecuteChanged();
                    GoBackCommand.RaiseCanExecuteChanged();
                }
            }
        }

        private string busyMessage;

        /// <summary>
        /// Raises a change even when the text is unchanged. The Progress&lt;string&gt; callbacks in
        /// the sync paths write their progress text here.
        /// </summary>
        public string BusyMessage
        {
            get => busyMessage;
            set
            {
                busyMessage = value;
                RaisePropertyChanged();
            }
        }

        private bool showMServer;

        /// <summary>
        /// Each panel flag setter also hides the license error, so moving between panels clears an
        /// error shown by an earlier attempt.
        /// </summary>
        public bool ShowMServer
        {
            get => showMServer;
            set
            {
                showMServer = value;
                IsLicenseErrorVisible = false;
                RaisePropertyChanged();
            }
        }

        private bool showMPohodaSecondPage;

        public bool ShowMPohodaSecondPage
        {
            get => showMPohodaSecondPage;
            set
            {
                showMPohodaSecondPage = value;
                IsLicenseErrorVisible = false;
                RaisePropertyChanged();
            }
        }

        private bool showMPohodaThirdPage;
        public bool ShowMPohodaThirdPage
        {
            get => showMPohodaThirdPage;
            set
            {
                showMPohodaThirdPage = value;
                IsLicenseErrorVisible = false;
                RaisePropertyChanged();
            }
        }

        private bool showMPohodaFourthPage;
        public bool ShowMPohodaFourthPage
        {
            get => showMPohodaFourthPage;
            set
            {
                showMPohodaFourthPage = value;
                IsLicenseErrorVisible = false;
                RaisePropertyChanged();
            }
        }

        private bool showButtons;

        public bool ShowButtons
        {
            get => showButtons;
            set
            {
                showButtons = value;
                IsLicenseErrorVisible = false;
                RaisePropertyChanged();
            }
        }

        private bool showPackage;

        public bool ShowPackage
        {
            get => showPackage;
            set
            {
                showPackage = value;
                IsLicenseErrorVisible = false;
                RaisePropertyChanged();
            }
        }

        private bool showCustomerId;

        public bool ShowCustomerId
        {
            get => showCustomerId;
            set
            {
                showCustomerId = value;
                IsLicenseErrorVisible = false;
                RaisePropertyChanged();
            }
        }
        /// <summary>
        /// Path of a package the app was started with, read once in the constructor. StartInit uses
        /// it instead of the file picker, and it is cleared when the user declines the import or
        /// the import succeeds.
        /// </summary>
        private string StartPackagePath { get; set; }

        private IEnumerable<CompanyGridRowDto> companyList;
        public IEnumerable<CompanyGridRowDto> CompanyList
        {
            get => companyList;
            set
            {
                companyList = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Filled with the first non-deleted company by LoadCompanies. While it is null,
        /// ExecuteConnectToMPohoda only asks the user to select a company.
        /// </summary>
        private Guid? selectedMphCompanyId;
        public Guid? SelectedMphCompanyId
        {
            get => selectedMphCompanyId;
            set
            {
                if (selectedMphCompanyId != value)
                {
                    selectedMphCompanyId = value;
                    RaisePropertyChanged();
                }
            }
        }

        private string licenseError;

        /// <summary>
        /// Text shown with IsLicenseErrorVisible when a license flow directive requests an error
        /// display.
        /// </summary>
        public string LicenseError
        {
            get => licenseError;
            set
            {
                if (licenseError != value)
                {
                    licenseError = value;
                    RaisePropertyChanged();
                }
            }
        }

        private bool isLicenseErrorVisible;

        public bool IsLicenseErrorVisible
        {
            get => isLicenseErrorVisible;
            set
            {
                if (isLicenseErrorVisible != value)
                {
                    isLicenseErrorVisible = value;
                    RaisePropertyChanged();
                }
            }
        }

        private string controlCode;

        public string ControlCode
        {
            get => controlCode;
            set
            {
                if (controlCode != value)
                {
                    controlCode = value;
                    RaisePropertyChanged();
                }
            }
        }

        private string twoStepResultMsg;

        public string TwoStepResultMsg
        {
            get => twoStepResultMsg;
            set
            {
                if (twoStepResultMsg != value)
                {
                    twoStepResultMsg = value;
                    RaisePropertyChanged();
                }
            }
        }

        public TwoFactorType TwoFactorType { get; set; }

        public IEnumerable<ComboListItem> SyncTypes => Lists.SyncTypes();

        private SyncTypeEnum selectedSyncType;

        /// <summary>
        /// The two image properties are derived from this value, so their change notifications are
        /// raised here as well.
        /// </summary>
        public SyncTypeEnum SelectedSyncType
        {
            get => selectedSyncType;
            set
            {
                if (selectedSyncType != value)
                {
                    selectedSyncType = value;
                    RaisePropertyChanged();
                    RaisePropertyChanged(nameof(SyncImageSource));
                    RaisePropertyChanged(nameof(HeaderSyncImageSource));
                }
            }
        }

        /// <summary>
        /// Maps the three sync types to their images. Any other enum value throws, so a new
        /// SyncTypeEnum member also needs a case here, in HeaderSyncImageSource and in
        /// ExecuteShowSecondPage.
        /// </summary>
        public string SyncImageSource
        {
            get
            {
                return SelectedSyncType switch
                {
                    SyncTypeEnum.MPohoda => ImageConstants.Mpohoda,
                    SyncTypeEnum.MServer => ImageConstants.Mserver,
                    SyncTypeEnum.Package => ImageConstants.Pckg,
                    _ => throw new NotImplementedException(),
                };
            }
        }

        public string HeaderSyncImageSource
        {
            get
            {
                return SelectedSyncType switch
                {
                    SyncTypeEnum.MPohoda => ImageConstants.MpohodaHeader,
                    SyncTypeEnum.MServer => ImageConstants.MserverHeader,
                    SyncTypeEnum.Package => ImageConstants.PckgHeader,
                    _ => throw new NotImplementedException(),
                };
            }
        }

        public IEnumerable<ComboListItem> IdentificationTypes => Lists.UnitIdentificationTypes();

        private UnitIdentificationType selectedIdentificationType;
        /// <summary>
        /// Keeps only the identifier belonging to the chosen mode in SynchronizationInfo. Switching
        /// to IdentificationNumber drops both the typed key text and the parsed Key, and switching
        /// to Key drops the number. This relies on SynchronizationInfo being non-null, which the
        /// constructor ensures.
        /// </summary>
        public UnitIdentificationType SelectedIdentificationType
        {
            get => selectedIdentificationType;
            set
            {
                if (selectedIdentificationType != value)
                {
                    selectedIdentificationType = value;

                    RaisePropertyChanged(nameof(IsIdentificationNumberVisible));

                    switch (selectedIdentificationType)
                    {
                        case UnitIdentificationType.IdentificationNumber:
                            KeyCandidate = null;
                            SynchronizationInfo.Key = default;
                            break;
                        case UnitIdentificationType.Key:
                            SynchronizationInfo.IdentificationNumber = null;
                            break;
                    }
                }
            }
        }
        public bool IsIdentificationNumberVisible => SelectedIdentificationType == UnitIdentificationType.IdentificationNumber;

        private ICustomApiUrlViewModelHelper customApiUrlHelper;
        /// <summary>
        /// Resolved lazily with ??= and then kept for the lifetime of the view model.
        /// </summary>
        public ICustomApiUrlViewModelHelper CustomApiUrlHelper => customApiUrlHelper ??= ContainerProvider.Resolve<ICustomApiUrlViewModelHelper>();

        public InitPageViewModel(
            INavigationService navigationService,
            CompanyRepository companyRepository,
            SettingsRepository settingsRepository,
            NumericalSeriesRepository numericalSeriesRepository,
            NumericalSeriesMphRepository numericalSeriesMphRepository)
        {
            NavigationService = navigationService;
            CompanyRepository = companyRepository;
            SettingsRepository = settingsRepository;

            // The blank HTTP address is a placeholder that ExecuteConnectToServer treats the same
            // as an empty address. Each view model instance gets a fresh DeviceId, and numbering
            // of synchronizations starts at 1.
            SynchronizationInfo = new SynchronizationInfo
            {
                ServerAddress = Strings.BlankHttpAddress,
                DeviceId = Guid.NewGuid(),
                NextSynchronizationNumber = 1
            };

            // Initial state: only the sync type buttons are visible.
            ShowMServer = false;
            ShowMPohodaSecondPage = false;
            ShowMPohodaThirdPage = false;
            ShowMPohodaFourthPage = false;
            ShowPackage = false;
            ShowCustomerId = false;
            ShowButtons = true;

            // When the platform reports a start package, the page opens directly on the package
            // panel. The stored URI is then deleted, so from here on only StartPackagePath holds
            // it.
            StartPackagePath = DependencyService.Get<IPackageService>().GetStartPackageUri();
            if (!string.IsNullOrWhiteSpace(StartPackagePath))
            {
                ShowPackage = true;
                ShowButtons = false;
                DependencyService.Get<IPackageService>().DeleteStartPackageUri();
            }

            SelectedSyncType = SyncTypeEnum.Package;

            // Commands are created last. The IsBusy setter dereferences four of them, so IsBusy
            // must not be set before this point in the constructor.
            LoadPackageCommand = new DelegateCommand(ExecuteLoadPackageCommand, CanExecuteLoadPackage);
            CreateTestCompanyCommand = new DelegateCommand(ExecuteCreateTestCompany, CanExecuteCreateTestCompany);
            ConnectToServerCommand = new DelegateCommand(ExecuteConnectToServer, CanExecuteConnectToServer);
            ConnectToMPohodaUnitSelectionCommand = new DelegateCommand(ExecuteConnectToMPohodaUnitSelection, CanExecuteConnectToMPohodaUnitSelection);
            ConnectToMPohodaCommand = new DelegateCommand(ExecuteConnectToMPohoda, CanExecuteConnectToMPohoda);
            ConnectToMPohodaControlCodeCommand = new DelegateCommand(ExecuteConnectToMPohodaControlCode, CanExecuteConnectToMPohodaControlCode);
            ShowButtonsCommand = new DelegateCommand(ShowButtonsCom);
            ShowMPohodaCommand = new DelegateCommand(ShowMPohodaCom);
            GoBackCommand = new DelegateCommand(GoBackCom, CanGoBack);
        }

        /// <summary>
        /// Writes the chosen sync type into the active company's settings and persists them.
        /// Nothing happens when there is no active company settings record.
        /// </summary>
        private void SetSyncType(SyncTypeEnum syncType)
        {
            Settings settings = SettingsRepository.GetActiveCompanySettings();
            if (settings != null)
            {
                settings.SyncType = syncType;
                SettingsRepository.Update(settings);
            }
        }

        /// <summary>
        /// Chooses the detail page from the two flags: both true opens settings, only
        /// openCashBoxPage opens the first detail page, and otherwise the no-license page for the
        /// cached sync type. It then pushes the result page with the accumulated ResultMessage onto
        /// the detail navigation stack. Nothing happens unless the main page is a RootPage.
        /// </summary>
        private async Task ShowResult(bool openCashBoxPage, bool isSecurityActionNeeded)
        {
            if (Application.Current.MainPage is RootPage rp)
            {
                if (openCashBoxPage && isSecurityActionNeeded)
                {
                    await rp.SetSettingsPage();
                }
                else if (openCashBoxPage)
                {
                    await rp.SetFirstDetailPage();
                }
                else
                {
                    await rp.SetNoLicensePage(CompanyCacheProvider.Settings.SyncType);

                }

                if (rp.Detail is NavigationPage detailPageRp)
                {
                    await detailPageRp.Navigation.PushAsync(new SynchronizationResultPage { SynchronizationResultMessage = ResultMessage.Message, IsSecurityActionNeeded = isSecurityActionNeeded });
                }
            }
        }

        /// <summary>
        /// Returns false when no company settings are cached. When the settings report that a
        /// security action is needed, it adds a message, forces a PIN check at startup with an
        /// empty PIN, and saves the settings before returning true.
        /// </summary>
        private bool CheckIfSecurityActionNeededAfterSync()
        {
            Settings settings = CompanyCacheProvider.Settings;
            if (settings == null)
            {
                return false;
            }
            bool result = settings.IsSecurityActionNeededAfterSync();
            if (result)
            {
                ResultMessage.Extend(Strings.SecurityActionNeededAfterSync);
                settings.IsCheckPinAtStartup = true;
                settings.Pin = string.Empty;
                SettingsRepository.Update(settings);
            }
            return result;
        }

        /// <summary>
        /// Asks the repository for the given numerical series type to check for active series, and
        /// appends each message it returns to ResultMessage.
        /// </summary>
        private void CheckIfExistsActiveNumericalSeries<TNumericalSeries>() where TNumericalSeries : INumericalSeries
        {
            ContainerProvider.Resolve<INumericalSeriesRepository<TNumericalSeries>>().
                CheckIfExistsActiveNumericalSeries().
                ForEach(ResultMessage.Extend);
        }

        /// <summary>
        /// Gate between the login steps and loading the company list. The login callbacks below
        /// reset it at the start of a step, and FinishLogin sets it once login has completed.
        /// </summary>
        private bool CanLoadCompanies { get; set; }

        /// <summary>
        /// With exactly one company, it connects straight away. This call is made after the finally
        /// block has cleared IsBusy, because ExecuteConnectToMPohoda sets and clears IsBusy itself.
        /// With zero or several companies it shows the third panel for selection; with zero the
        /// list is empty and SelectedMphCompanyId stays as it was. A loading exception is reported
        /// only as a dialog.
        /// </summary>
        private async Task LoadAndResolveCompanies()
        {
            IsBusy = true;

            bool existsSingleCompany = false;

            try
            {
                if (await LoadCompanies())
                {
                    if (CompanyList.Count() == 1)
                    {
                        existsSingleCompany = true;
                    }
                    else
                    {
                        ShowMServer = false;
                        ShowCustomerId = false;
                        ShowButtons = false;
                        ShowMPohodaSecondPage = false;
                        ShowMPohodaThirdPage = true;
                        ShowMPohodaFourthPage = false;
                    }
                }
            }
            catch (Exception)
            {
                await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Error, ApiStrings.CannotLoadCompanyList, Strings.Ok);
            }
            finally
            {
                IsBusy = false;
            }

            if (existsSingleCompany)
            {
                ExecuteConnectToMPohoda();
            }
        }

        /// <summary>
        /// A null list from the service shows an error and returns false. Otherwise deleted
        /// companies are dropped and the first remaining one is preselected. Example: three
        /// companies, one with DeletedDate set, gives two rows with the first of them selected. The
        /// result is true even when no company remains.
        /// </summary>
        private async Task<bool> LoadCompanies()
        {
            bool isCompanyListLoaded = false;

            var companyList = await AuthenticationService.GetAccountCompanyList(default);
            if (companyList == null)
            {
                await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Error, ApiStrings.CannotLoadCompanyList, Strings.Ok);
            }
            else
            {
                companyList = companyList.Where(c => c.DeletedDate == null).ToList();
                if (companyList.Any())
                {
                    SelectedMphCompanyId = companyList.First().Guid;
                }
                isCompanyListLoaded = true;

                CompanyList = companyList;
            }

            return isCompanyListLoaded;
        }

        /// <summary>
        /// Reset at the start of a login step so that companies load only if FinishLogin runs
        /// afterwards.
        /// </summary>
        public Task InitializeLogin()
        {
            CanLoadCompanies = false;
            return Task.CompletedTask;
        }
        public Task InitializeTwoFactorVerification()
        {
            CanLoadCompanies = false;
            return Task.CompletedTask;
        }
        public string GetUserName() => SynchronizationInfo.MphUserName;
        public string GetPassword() => SynchronizationInfo.MphPassword;
        /// <summary>
        /// Switches to the fourth panel, where the two-factor control code is entered.
        /// </summary>
        public void SetPageElementsVisibilityForTwoFactorAuthentication()
        {
            ShowMServer = false;
            ShowCustomerId = false;
            ShowButtons = false;
            ShowMPohodaSecondPage = false;
            ShowMPohodaThirdPage = false;
            ShowMPohodaFourthPage = true;
        }
        /// <summary>
        /// Marks login as complete, which lets the command handlers go on to
        /// LoadAndResolveCompanies.
        /// </summary>
        public Task FinishLogin()
        {
            CanLoadCompanies = true;
            return Task.CompletedTask;
        }

        public DelegateCommand ShowSecondPageCommand => showSecondPageCommand ?? (showSecondPageCommand = new DelegateCommand(ExecuteShowSecondPage));

        /// <summary>
        /// Opens the second panel matching the selected sync type; an unknown type throws.
        /// </summary>
        private void ExecuteShowSecondPage()
        {
            switch (SelectedSyncType)
            {
                case SyncTypeEnum.MPohoda:
                    ShowMPohodaCom();
                    break;
                case SyncTypeEnum.MServer:
                    ShowMServerCom();
                    break;
                case SyncTypeEnum.Package:
                    ShowPackageCom();
                    break;
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Opens the login panel and discards any previously stored account password. Also used
        /// when the session has expired or when a license directive asks for the login form.
        /// </summary>
        private void ShowMPohodaCom()
        {
            SynchronizationInfo.MphPassword = null;

            ShowMServer = false;
            ShowCustomerId = false;
            ShowButtons = false;
            ShowMPohodaSecondPage = true;
            ShowMPohodaThirdPage = false;
            ShowMPohodaFourthPage = false;
        }

        private void ShowMServerCom()
        {
            ShowMServer = true;
            ShowCustomerId = true;
            ShowButtons = false;
            ShowMPohodaSecondPage = false;
            ShowMPohodaThirdPage = false;
            ShowMPohodaFourthPage = false;
        }

        /// <summary>
        /// Opens the package panel together with the customer id field, which
        /// ExecuteLoadPackageCommand requires.
        /// </summary>
        private void ShowPackageCom()
        {
            ShowPackage = true;
            ShowCustomerId = true;
            ShowButtons = false;
            ShowMPohodaSecondPage = false;
            ShowMPohodaThirdPage = false;
            ShowMPohodaFourthPage = false;
        }
        public DelegateCommand ShowButtonsCommand { get; set; }

        /// <summary>
        /// Unlike GoBackCom, this leaves the other panel flags unchanged.
        /// </summary>
        private void ShowButtonsCom()
        {
            ShowButtons = true;
        }

        public DelegateCommand ShowMPohodaCommand { get; set; }

        public DelegateCommand GoBackCommand { get; set; }
        /// <summary>
        /// Restores the constructor's initial panel state, with only the sync type buttons visible.
        /// </summary>
        private void GoBackCom()
        {
            ShowButtons = true;
            ShowCustomerId = false;
            ShowMServer = false;
            ShowMPohodaSecondPage = false;
            ShowMPohodaThirdPage = false;
            ShowMPohodaFourthPage = false;
            ShowPackage = false;
        }

        private bool CanGoBack()
        {
            return !IsBusy;
        }

        public DelegateCommand CreateTestCompanyCommand { get; set; }

        private bool CanExecuteCreateTestCompany()
        {
            return !IsBusy;
        }

        /// <summary>
        /// The page stays busy while the confirmation dialog is open. The test company path skips
        /// package selection in StartInit, and the finally block clears busy even if StartInit
        /// throws.
        /// </summary>
        private async void ExecuteCreateTestCompany()
        {
            IsBusy = true;

            try
            {
                if (await DependencyService.Get<IDialogService>().ShowDialogAsync(
                            Strings.Notification,
                            Strings.ConfirmTestCompanyCreation, Strings.Ok, Strings.Cancel))
                {
                    await StartInit(isTestCompany: true);
                }
            }
            finally
            {
                IsBusy = false;
            }
        }

        public DelegateCommand LoadPackageCommand { get; set; }

        private bool CanExecuteLoadPackage()
        {
            return !IsBusy;
        }

        /// <summary>
        /// The customer id is checked before any import work starts, and it is later passed to
        /// InitializeCompany.
        /// </summary>
        private async void ExecuteLoadPackageCommand()
        {
            if (string.IsNullOrEmpty(SynchronizationInfo.CustomerId))
            {
                await DependencyService.Get<IDialogService>().ShowDialogAsync(
                            Strings.Error,
                            Strings.EnterCustomerId, Strings.Ok);
                return;
            }

            IsBusy = true;
            BusyMessage = Strings.InitializingLoadPackage;
            await StartInit();
            IsBusy = false;
        }

        /// <summary>
        /// Order matters: the package is unzipped and validated, the company is created, the
        /// license is checked, and only then are the agendas imported. Every return inside the try
        /// still runs the finally block.
        /// </summary>
        private async Task StartInit(bool isTestCompany = false)
        {
            IsLicenseErrorVisible = false;

            PackageManager importManager;
            try
            {
                importManager = new PackageManager(isTestCompany);
            }
            catch (InaccessibleExternalStorageException ex)
            {
                // Without accessible storage, nothing has been started yet, so it returns before
                // ResultMessage is touched and no result page is shown.
                DependencyService.Get<IDialogService>().ShowNotification(ex.Message);
                return;
            }

            // ResultMessage is shared, so text from an earlier attempt is cleared before new
            // messages are collected.
            ResultMessage.Clean();

            var navigationParameters = new NavigationParameters();

            bool success = false;
            bool openCashBoxPage = false;
            try
            {
                string password = null;
                // A test company has no package and no password, so the whole file selection and
                // unzip part is skipped.
                if (!isTestCompany)
                {
                    string path = string.Empty;
                    if (!string.IsNullOrWhiteSpace(StartPackagePath))
                    {
                        path = StartPackagePath;
                        string fileName = path;
                        // On iOS the start path is a full path, so only the file name is shown in
                        // the confirmation text.
                        if (Device.RuntimePlatform == Device.iOS)
                        {
                            fileName = Path.GetFileName(fileName);
                        }

                        if (!await DependencyService.Get<IDialogService>().ShowDialogAsync(
                            Strings.Notification, string.Format(Strings.StartImport, Environment.NewLine + fileName), Strings.Yes, Strings.No))
                        {
                            // Declining clears the start path, so the next attempt uses the file
                            // picker. ResultMessage is still empty, so the finally block does not
                            // navigate anywhere.
                            StartPackagePath = null;
                            return;
                        }
                        path = await DependencyService.Get<IFileService>().CopyFileToTempDir(path);
                    }
                    else
                    {
                        var fileService = DependencyService.Get<IFileService>();
                        // The picker is filtered to the package file extension and opens in the
                        // documents folder. It runs under the control id of the import button.
                        path = await ContainerProvider.Resolve<IControlIdService>().ExecuteWithAssociatedControlId(() => fileService.SelectFileIntent(PackageManager.PackageFileExtension, fileService.DocumentsPath), "ImportPackageButton");
                    }

                    if (string.IsNullOrWhiteSpace(path))
                    {
                        await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Notification, Strings.PackageNotSelected, Strings.Ok);
                        return;
                    }

                    DependencyService.Get<IFileService>().UnsetPackageTempPath();

                    // The tuple carries whether the package is valid and the password stored in
                    // it. An invalid package returns early, and UnzipPackage provides any
                    // feedback.
                    var validationResult = await importManager.UnzipPackage(path);
                    if (!validationResult.Item1)
                        return;

                    password = validationResult.Item2;
                }

                // Progress<T> calls its handler through the synchronization context captured here,
                // so progress text reaches BusyMessage on the thread that started the import.
                Progress<string> progressMessage = new(progress => { BusyMessage = progress; });

                // The returned version is passed to InitializeAgendas below.
                var pohodaVersion = await importManager.InitializeCompany(false, progressMessage, SynchronizationInfo.CustomerId);

                InitLicenseService licenseService = new(CompanyCacheProvider.ActiveCompany, CompanyCacheProvider.Settings);
                await licenseService.CheckLicense();
                var licenseFlowDirective = await licenseService.GetLicenceProgramFlowDirective();
                // If the license stops initialization, the settings and company just created are
                // deleted and ActiveCompanyChangedEvent is published, so no half-initialized
                // company remains.
                if (!licenseFlowDirective.ContinueInit)
                {
                    if (licenseFlowDirective.ShowError)
                    {
                        IsLicenseErrorVisible = true;
                        LicenseError = licenseFlowDirective.ErrorMessage;
                    }
                    SettingsRepository.Delete(CompanyCacheProvider.Settings.Id);
                    CompanyRepository.Delete(CompanyCacheProvider.ActiveCompany.Id);
                    EventSystem.Publish<ActiveCompanyChangedEvent>();
                    return;
                }
                openCashBoxPage = licenseFlowDirective.OpenCashBoxPage;
                licenseService.SaveLicenseCheck(CompanyCacheProvider.ActiveCompany, DependencyService.Get<SqliteConnectionProviderBase>().GetConnection());

                var synchronizationResult = await importManager.InitializeAgendas(progressMessage, pohodaVersion);
                BusyMessage = Strings.SynchronizationFinished;

                SetSyncType(SyncTypeEnum.Package);

                // Only a real package import is written to history and reports per-agenda results.
                // A test company gets the welcome text instead.
                if (!isTestCompany)
                {
                    await importManager.SaveImportToHistory();

                    var (synchronizationMessage, errMessages) = SynchronizationHelper.GetSynchronizationMessage(synchronizationResult);
                    ResultMessage.Extend(synchronizationMessage);
                    ResultMessage.Extend(errMessages);
                }
                else
                {
                    ResultMessage.Extend(Strings.WelcomeScreenText);
                }

                // For a test company the password is still null here.
                await importManager.SavePackagePassword(password);
                StartPackagePath = null;

                CheckIfExistsActiveNumericalSeries<NumericalSeries>();
                success = true;

            }
            catch (SynchronizationException ex) when (CatchAction())
            {
                ResultMessage.Extend(ex.Message);
            }
            catch (Exception ex) when (CatchAction2())
            {
                ExceptionService.LogException(ex);
                ResultMessage.Extend(Strings.ImportFail);
            }
            finally
            {
                // Runs on every exit path, including early returns. It removes the temporary unzip
                // directory and logs out the admin user.
                AppCenterEventService.InvokeEvent(new AppCenterSyncEventParams(SyncTypeEnum.Package, true));

                importManager.DeleteTempDirectory();
                UserProvider.LogOutAdmin();

                // The security check also runs after a failure. On failure the result page is
                // opened only when a message exists, and it also receives the PIN flag when a
                // security action is needed.
                bool isSecurityActionNeeded = CheckIfSecurityActionNeededAfterSync();
                if (success)
                {
                    await ShowResult(openCashBoxPage, isSecurityActionNeeded);
                }
                else
                {
                    if (!string.IsNullOrEmpty(ResultMessage.Message))
                    {
                        if (isSecurityActionNeeded)
                            navigationParameters.Add("SettingsSecurityActionNeeded", SettingsInvalidValue.PinNullOrEmpty);

                        navigationParameters.Add("SyncResult", ResultMessage.Message);
                        await NavigationService.NavigateAsync(nameof(SynchronizationResultPage), navigationParameters);
                    }
                }
            }

            bool CatchAction()
            {
                return true;
            }

            bool CatchAction2()
            {
                return true;
            }
        }

        public DelegateCommand ConnectToServerCommand { get; set; }

        private bool CanExecuteConnectToServer()
        {
            return !IsBusy;
        }

        /// <summary>
        /// Validation runs in this order and stops at the first failure: customer id,
        /// identification number or key, cash box name, server address, port, and finally the
        /// combined URI check. Example: KeyCandidate "abc" fails Guid.TryParse and shows
        /// InvalidKeyFormat, while a well-formed Guid string is stored in SynchronizationInfo.Key.
        /// </summary>
        private async void ExecuteConnectToServer()
        {
            if (string.IsNullOrEmpty(SynchronizationInfo.CustomerId))
            {
                await DependencyService.Get<IDialogService>().ShowDialogAsync(
                            Strings.Error,
                            Strings.EnterCustomerId, Strings.Ok);
                return;
            }

            if (SelectedIdentificationType == UnitIdentificationType.IdentificationNumber && string.IsNullOrEmpty(SynchronizationInfo.IdentificationNumber))
            {
                await DependencyService.Get<IDialogService>().ShowDialogAsync(
                            Strings.Error,
                            Strings.EnterIdentificationNumber, Strings.Ok);
                return;
            }

            if (SelectedIdentificationType == UnitIdentificationType.Key)
            {
                if (string.IsNullOrEmpty(KeyCandidate))
                {
                    await DependencyService.Get<IDialogService>().ShowDialogAsync(
                                Strings.Error,
                                Strings.EnterKey, Strings.Ok);
                    return;
                }
                else if (Guid.TryParse(KeyCandidate, out Guid key))
                {
                    SynchronizationInfo.Key = key;
                }
                else
                {
                    await DependencyService.Get<IDialogService>().ShowDialogAsync(
                                Strings.Error,
                                Strings.InvalidKeyFormat, Strings.Ok);
                    return;
                }
            }

            if (string.IsNullOrEmpty(SynchronizationInfo.CashBoxName))
            {
                await DependencyService.Get<IDialogService>().ShowDialogAsync(
                            Strings.Error,
                            Strings.EnterCashBoxName, Strings.Ok);
                return;
            }

            // The placeholder address set in the constructor counts as missing.
            if (string.IsNullOrEmpty(SynchronizationInfo.ServerAddress) || SynchronizationInfo.ServerAddress == Strings.BlankHttpAddress)
            {
                await DependencyService.Get<IDialogService>().ShowDialogAsync(
                            Strings.Error,
                            Strings.EnterServerAddress, Strings.Ok);
                return;
            }

            if (SynchronizationInfo.ServerPort == 0)
            {
                await DependencyService.Get<IDialogService>().ShowDialogAsync(
                            Strings.Error,
                            Strings.EnterServerPort, Strings.Ok);
                return;
            }

            if (!SynchronizationHelper.CheckMServerUri(SynchronizationInfo.ServerAddress, SynchronizationInfo.ServerPort))
            {
                var uri = SynchronizationHelper.GetMServerUri(SynchronizationInfo.ServerAddress, SynchronizationInfo.ServerPort);
                string errorMessage = string.Format(Strings.NotValidUriForMServer, uri);

                await DependencyService.Get<IDialogService>().ShowDialogAsync(
                            Strings.Error,
                            errorMessage, Strings.Ok);
                return;
            }

            IsBusy = true;
            BusyMessage = Strings.InitializingSynchronizationWithMServer;
            await StartSync();
            IsBusy = false;
        }

        /// <summary>
        /// Unlike StartInit, the license directive is read from the sync manager after Synchronize
        /// has finished, and a stop here deletes nothing.
        /// </summary>
        private async Task StartSync()
        {
            ResultMessage.Clean();

            var navigationParameters = new NavigationParameters();
            bool success = false;
            bool openCashBoxPage = false;

            IsLicenseErrorVisible = false;

            try
            {
                Progress<string> progressMessage = new(progress => { BusyMessage = progress; });

                var phSyncManager = new InitPhSyncManager();
                phSyncManager.Initialize(SynchronizationInfo, progressMessage);

                SynchronizationResult synchronizationResult = await phSyncManager.Synchronize();

                if (!phSyncManager.LicenceProgramFlowDirective.ContinueInit)
                {
                    if (phSyncManager.LicenceProgramFlowDirective.ShowError)
                    {
                        IsLicenseErrorVisible = true;
                        LicenseError = phSyncManager.LicenceProgramFlowDirective.ErrorMessage;
                    }
                    return;
                }
                openCashBoxPage = phSyncManager.LicenceProgramFlowDirective.OpenCashBoxPage;

                BusyMessage = Strings.SynchronizationFinished;

                SetSyncType(SyncTypeEnum.MServer);

                // If no company was created, the message is collected but success stays false, so
                // the finally block opens the result page with the error.
                if (CompanyCacheProvider.ActiveCompany == null)
                {
                    ResultMessage.Extend(Strings.CreateCompanyFailed);
                    return;
                }

                var (synchronizationMessage, errMessages) = SynchronizationHelper.GetSynchronizationMessage(synchronizationResult);
                ResultMessage.Extend(synchronizationMessage);
                ResultMessage.Extend(errMessages);
                CheckIfExistsActiveNumericalSeries<NumericalSeries>();

                success = true;
            }
            catch (SynchronizationException ex) when (ex.InnerException is SynchronizationException innerEx && innerEx.SynchronizationExceptionType == SynchronizationExceptionType.WrongDeviceId)
            {
                if (await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Notification, innerEx.Message, Strings.Change, Strings.Keep))
                {
                    OverWriteDeviceGuid();
                    return;
                }
            }
            catch (SynchronizationException ex) when (CatchAction())
            {
                ResultMessage.Extend(ex.Message);
            }
            catch (Exception ex) when (CatchAction2())
            {
                ExceptionService.LogException(ex);
                ResultMessage.Extend(Strings.ConnectionToMServerFailed);
            }
            finally
            {
                AppCenterEventService.InvokeEvent(new AppCenterSyncEventParams(SyncTypeEnum.MServer, true));

                UserProvider.LogOutAdmin();

                bool isSecurityActionNeeded = CheckIfSecurityActionNeededAfterSync();
                if (success)
                {
                    await ShowResult(openCashBoxPage, isSecurityActionNeeded);
                }
                else
                {
                    if (!string.IsNullOrEmpty(ResultMessage.Message))
                    {
                        navigationParameters.Add("SyncResult", ResultMessage.Message);
                        await NavigationService.NavigateAsync(nameof(SynchronizationResultPage), navigationParameters);
                    }
                }
            }

            bool CatchAction()
            {
                return true;
            }

            bool CatchAction2()
            {
                return true;
            }
        }

        /// <summary>
        /// Only sets a flag in SynchronizationInfo, before the dialog is awaited; the user has to
        /// run the server connection again for it to take effect.
        /// </summary>
        private async void OverWriteDeviceGuid()
        {
            SynchronizationInfo.OverWriteDeviceId = true;

            await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Notification, Strings.DeviceIdWasChanged, Strings.Ok);
        }

        public DelegateCommand ConnectToMPohodaUnitSelectionCommand { get; set; }
        private bool CanExecuteConnectToMPohodaUnitSelection()
        {
            return !IsBusy;
        }
        /// <summary>
        /// First step of the MPohoda path: logs in with the credentials in SynchronizationInfo and,
        /// if login finished without a second factor, loads the company list.
        /// </summary>
        private async void ExecuteConnectToMPohodaUnitSelection()
        {
            await this.LoginToMph();

            // LoginToMph() can change value of CanLoadCompanies.
            // It depends on whether login to MPH requires two-factor authentication
            if (CanLoadCompanies)
            {
                await LoadAndResolveCompanies();
            }
        }

        public DelegateCommand ConnectToMPohodaCommand { get; set; }

        private bool CanExecuteConnectToMPohoda()
        {
            return !IsBusy;
        }

        /// <summary>
        /// openCashBoxPage starts as true, so it stays true if an exception occurs before the
        /// license check. A failed device assignment returns with no message, so the finally block
        /// clears the application properties and shows nothing.
        /// </summary>
        private async void ExecuteConnectToMPohoda()
        {
            if (SelectedMphCompanyId == null)
            {
                await DependencyService.Get<IDialogService>().ShowDialogAsync(
                           Strings.Error,
                           Strings.SelectCompany, Strings.Ok);
                return;
            }

            IsBusy = true;
            BusyMessage = Strings.InitializingSynchronizationWithMPohoda;

            ResultMessage.Clean();

            var navigationParameters = new NavigationParameters();
            bool success = false;
            bool openCashBoxPage = true;

            try
            {
                //Save the selected unit to the ActiveCompanyProvider
                ActiveCompanyProvider.SetActiveCompany((Guid)SelectedMphCompanyId);
                
                // Yields null when the id is not in the list. More than one match throws, and the
                // general catch below reports it.
                var mphCompanyName = CompanyList.SingleOrDefault(c => c.Guid == SelectedMphCompanyId)?.CompanyName;

                var deviceAssignmentService = ContainerProvider.Resolve<IDeviceAssignmentService>();
                deviceAssignmentService.Initialize(SynchronizationInfo, mphCompanyName);

                if (!await deviceAssignmentService.CheckCurrentDeviceAssignmentAndTryAssignIfNeeded(default))
                {
                    return;
                }

                IsLicenseErrorVisible = false;
                LicenseError = string.Empty;
                BusyMessage = Strings.LicenseCheck;

                //Hack for proper checking the license
                Company companyHack = new();
                companyHack.LicenseHash = companyHack.GetLicenseHashAsString();

                Settings settingsHack = new() { SyncType = SyncTypeEnum.MPohoda };

                InitLicenseService licenseService = new(companyHack, settingsHack);
                await licenseService.CheckLicense();
                var licenseFlowDirective = await licenseService.GetLicenceProgramFlowDirective();

                openCashBoxPage = licenseFlowDirective.OpenCashBoxPage;

                if (!licenseFlowDirective.ContinueInit)
                {
                    if (licenseFlowDirective.ShowError)
                    {
                        IsLicenseErrorVisible = true;
                        LicenseError = licenseFlowDirective.ErrorMessage;
                    }

                    EventSystem.Publish<ActiveCompanyChangedEvent>();

                    // When the directive asks for it, the user is sent back to the login panel.
                    if (licenseFlowDirective.ShowLoginForm)
                    {
                        ShowMPohodaCom();
                    }
                    return;
                }

                // Stores the logged-in user only after the license allows continuing. On any later
                // failure the finally block clears all application properties again.
                await AuthenticationService.SaveLoggedUserToApplicationProperty();

                Progress<string> progressMessage = new(progress => { BusyMessage = progress; });

                var mphSyncManager = new MphSyncManager();
                mphSyncManager.Initialize(SynchronizationInfo, progressMessage);

                SynchronizationResult synchronizationResult = await mphSyncManager.Synchronize();

                BusyMessage = Strings.SynchronizationFinished;

                if (CompanyCacheProvider.ActiveCompany == null)
                {
                    ResultMessage.Extend(Strings.CreateCompanyFailed);
                    return;
                }

                licenseService.SaveLicenseCheck(CompanyCacheProvider.ActiveCompany, DependencyService.Get<SqliteConnectionProviderBase>().GetConnection());

                var (synchronizationMessage, errMessages) = SynchronizationHelper.GetSynchronizationMessage(synchronizationResult);
                ResultMessage.Extend(synchronizationMessage);
                ResultMessage.Extend(errMessages);

                CheckIfExistsActiveNumericalSeries<NumericalSeriesMph>();

                success = true;
            }
            catch (UnauthenticatedException ex)
            {
                // The existing message is shown through the extension method.
                await ex.ShowException();

                // Bearer token has expired. User have to log in again.
                ShowMPohodaCom();
            }
            catch (SynchronizationException ex)
            {
                ExceptionService.LogException(ex);
                ResultMessage.Extend(ex.Message);
            }
            catch (Exception ex)
            {
                ExceptionService.LogException(ex);
                ResultMessage.Extend(Strings.ConnectionToMPohodaFailed);
            }
            finally
            {
                AppCenterEventService.InvokeEvent(new AppCenterSyncEventParams(SyncTypeEnum.MPohoda, true));

                // Busy is cleared before navigating. The security action check used by the other
                // paths is not run here, so ShowResult always gets false.
                IsBusy = false;
                if (!success)
                {
                    // Logout restores the state before you enter your username and password.
                    await ApplicationProperty.ClearAllApplicationPropertiesAsync();
                }

                if (success)
                {
                    await ShowResult(openCashBoxPage, false);
                }
                else
                {
                    if (!string.IsNullOrEmpty(ResultMessage.Message))
                    {
                        navigationParameters.Add("SyncResult", ResultMessage.Message);
                        await NavigationService.NavigateAsync(nameof(SynchronizationResultPage), navigationParameters);
                    }
                }

            }
        }

        public DelegateCommand ConnectToMPohodaControlCodeCommand { get; set; }
        private bool CanExecuteConnectToMPohodaControlCode()
        {
            return !IsBusy;
        }
        /// <summary>
        /// Second factor step: verifies the entered control code and, if login has finished, loads
        /// the company list.
        /// </summary>
        private async void ExecuteConnectToMPohodaControlCode()
        {
            await this.VerifyTwoFactorAuthenticationCode();

            // VerifyTwoFactorAuthenticationCode() can change value of CanLoadCompanies.
            // It depends on whether login to MPH requires two-factor authentication
            if (CanLoadCompanies)
            {
                await LoadAndResolveCompanies();
            }
        }

        #region HelpPage
        /// <summary>
        /// Created on first access. ObservesProperty makes the button re-query CanExecute whenever
        /// IsBusy changes.
        /// </summary>
        public DelegateCommand ShowHelpPageCommand => showHelpCommand ?? (showHelpCommand = new DelegateCommand(ExecuteShowHelpPage, CanExecuteShowHelpPageCommand).ObservesProperty(() => IsBusy));

        /// <summary>
        /// Busy during navigation blocks other commands and a second tap until the navigation
        /// completes.
        /// </summary>
        private async void ExecuteShowHelpPage()
        {
            IsBusy = true;

            try
            {
                await NavigationService.NavigateAsync(nameof(HelpPage));
            }
            finally
            {
                IsBusy = false;
            }
        }

        private bool CanExecuteShowHelpPageCommand()
        {
            return !IsBusy;
        }
        #endregion HelpPage

        private DelegateCommand showSecondPageCommand;

        private DelegateCommand showHelpCommand;

        /// <summary>
        /// Mirrors IsBusy. IsFormBusyChanged below is raised from the IsBusy setter, not from a
        /// setter of this property.
        /// </summary>
        public bool IsFormBusy => IsBusy;

        public event PropertyChangedEventHandler IsFormBusyChanged;
        public void RaiseIsFormBusyChanged()
        {
            IsFormBusyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsFormBusy)));
        }
    }
}
