/*
 * Runs the first-run setup screen, which creates a new company unit from one of four sources
 * picked in SelectedInitType: a package file (or a built-in test company), a server sync, an
 * online account login with company selection, or a backup restore. InitPageForm decides which
 * form is shown; ShowSecondPageCommand maps the chosen source to its form, and OnNavigatedTo
 * forces the package form when a start package is waiting. Each path except restore validates its
 * form, marks the view model busy, and passes an Initialize...Company delegate to
 * INewCompanyUnitLoader, which returns a CompanyInitializationResult. The shared ResultMessage
 * collects text from these steps, and finally blocks log a sync event, choose the next page in
 * NavigateAfterInitialization, and then open the unit named in the result. The login path sets
 * CanLoadCompanies through its IMphLoginViewModel callbacks, and that flag gates loading the
 * company list.
 */
using System;
using System.Collections.Generic;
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
using ralsaLio.Database;
using ralsaLio.Database.Providers.ConnectionProviders;
using ralsaLio.Events;
using ralsaLio.Exceptions;
using ralsaLio.License.ProgramFlowDirectives;
using ralsaLio.License.Services;
using ralsaLio.Models;
using ralsaLio.MultiUnitSupport;
using ralsaLio.MultiUnitSupport.Duplication;
using ralsaLio.MultiUnitSupport.Results;
using ralsaLio.Navigation;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase;
using ralsaLio.Resources;
using ralsaLio.Services;
using ralsaLio.Services.Restore;
using ralsaLio.Utils;
using ralsaLio.ViewModels.Extensions;
using ralsaLio.ViewModels.Helpers;
using ralsaLio.ViewModels.Interfaces;
using ralsaLio.Xml;
using Prism.Commands;
using Prism.Navigation;
using Velsara.Common.Services;
using Xamarin.Forms;

namespace ralsaLio.ViewModels.InitPages
{
    /// <summary>
    /// The IMphLoginViewModel members (InitializeLogin, InitializeTwoFactorVerification,
    /// FinishLogin, GetUserName, GetPassword, SetPageElementsVisibilityForTwoFactorAuthentication)
    /// are never called from inside this class. They work as callbacks that move CanLoadCompanies
    /// and InitPageForm while this.LoginToMph and this.VerifyTwoFactorAuthenticationCode run.
    /// </summary>
    public class InitPageViewModel : InitPageViewModelBase, ICustomApiUrlViewModel, IMphLoginViewModel
    {
        #region Private fields

        /// <summary>
        /// Backing fields for services that the properties below resolve from ContainerProvider on
        /// first access and then reuse for the life of this view model.
        /// </summary>
        private IApiAuthenticationService _authenticationService;
        private ILinkCommandProvider _linkCommandProvider;
        private SettingsRepository _settingsRepository;
        /// <summary>
        /// Holds every value typed into the forms (customer id, server address and port, key or
        /// identification number, login credentials). All sync paths pass this same instance on, so
        /// OnNavigatedTo must create it before any form is shown.
        /// </summary>
        private SynchronizationInfo _synchronizationInfo;

        /// <summary>
        /// Raw key text as typed. It becomes a Guid in SynchronizationInfo.Key only when
        /// ValidateMserverFormValues parses it successfully.
        /// </summary>
        private string _keyCandidate;
        /// <summary>
        /// Null until OnNavigatedTo picks a form, so the view can tell "no form chosen yet" apart
        /// from a real form.
        /// </summary>
        private InitPageFormEnum? _initPageForm;
        private IEnumerable<CompanyGridRowDto> _companyList;
        private Guid? _selectedMphCompanyId;
        private string _licenseError;
        private bool _isLicenseErrorVisible;
        private string _controlCode;
        private string _twoStepResultMsg;
        /// <summary>
        /// Null until first read. The SelectedInitType getter then stores Package, which makes
        /// Package the default source.
        /// </summary>
        private InitTypeEnum? _selectedInitType;
		private UnitIdentificationType _selectedIdentificationType;
        private ICustomApiUrlViewModelHelper _customApiUrlHelper;

        private DelegateCommand<InitPageFormEnum?> _showFormCommand;
        private DelegateCommand _showSecondPageCommand;
        private DelegateCommand _createTestCompanyCommand;
        private DelegateCommand _loadPackageCommand;
        private DelegateCommand _connectToMServerCommand;
        private DelegateCommand _connectToMphUnitSelectionCommand;
        private DelegateCommand _connectToMphCommand;
        private DelegateCommand _connectToMphControlCodeCommand;
        private DelegateCommand _showHelpCommand;
        private DelegateCommand _restoreCommand;

        #endregion
        
        #region Services
        
        /// <summary>
        /// The ?? assignment resolves the service once per instance; later reads return the cached
        /// reference.
        /// </summary>
        public IApiAuthenticationService AuthenticationService => _authenticationService ?? (_authenticationService = ContainerProvider.Resolve<IApiAuthenticationService>());
        public ILinkCommandProvider LinkCommandProvider => _linkCommandProvider ?? (_linkCommandProvider = ContainerProvider.Resolve<ILinkCommandProvider>());
        private SettingsRepository SettingsRepository => _settingsRepository ?? (_settingsRepository = ContainerProvider.Resolve<SettingsRepository>());

        /// <summary>
        /// One instance shared by the package, server and login paths. Each path clears it before
        /// it starts, so its text at navigation time comes only from the current attempt, and
        /// NavigateAfterInitialization sends that text as "SyncResult".
        /// </summary>
        private ResultMessage ResultMessage { get; } = new ResultMessage();

        #endregion
        
        #region Properties
        
        /// <summary>
        /// Raises PropertyChanged on every assignment, without an equality check, so bindings
        /// refresh even when the same instance is assigned again.
        /// </summary>
        public SynchronizationInfo SynchronizationInfo
        {
            get => _synchronizationInfo;
            set
            {
                _synchronizationInfo = value;
                RaisePropertyChanged();
            }
        }

        public string KeyCandidate
        {
            get => _keyCandidate;
            set
            {
                if (_keyCandidate == value)
                {
                    return;
                }
                _keyCandidate = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Switching forms always hides a license error left from an earlier attempt. Entering the
        /// login form also wipes the stored password. SynchronizationInfo must therefore be
        /// non-null before MphLogin is assigned, which OnNavigatedTo ensures by creating it first.
        /// </summary>
        public InitPageFormEnum? InitPageForm
        {
            get => _initPageForm;
            set
            {
                if (_initPageForm == value)
                {
                    return;
                }
                _initPageForm = value;
                IsLicenseErrorVisible = false;
                if (_initPageForm == InitPageFormEnum.MphLogin)
                {
                    SynchronizationInfo.MphPassword = null;
                }
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Path of a package handed to the app from outside, read in OnNavigatedTo. SelectPackage
        /// uses it instead of the file picker, and it is cleared when the user declines the import
        /// or when package initialization succeeds.
        /// </summary>
        private string StartPackagePath { get; set; }

        /// <summary>
        /// Filled by LoadCompanies with only the companies that have no DeletedDate;
        /// InitializeMphCompany looks up the selected company's name here.
        /// </summary>
        public IEnumerable<CompanyGridRowDto> CompanyList
        {
            get => _companyList;
            set
            {
                _companyList = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Preselected by LoadCompanies to the first company. ValidateMphFormValues refuses to
        /// continue while this is null, and InitializeMphCompany reads .Value only after that
        /// check.
        /// </summary>
        public Guid? SelectedMphCompanyId
        {
            get => _selectedMphCompanyId;
            set
            {
                if (_selectedMphCompanyId == value)
                {
                    return;
                }
                _selectedMphCompanyId = value;
                RaisePropertyChanged();
            }
        }

        public string LicenseError
        {
            get => _licenseError;
            set
            {
                if (_licenseError == value)
                {
                    return;
                }
                _licenseError = value;
                RaisePropertyChanged();
            }
        }

        public bool IsLicenseErrorVisible
        {
            get => _isLicenseErrorVisible;
            set
            {
                if (_isLicenseErrorVisible == value)
                {
                    return;
                }
                _isLicenseErrorVisible = value;
                RaisePropertyChanged();
            }
        }
        
        public string ControlCode
        {
            get => _controlCode;
            set
            {
                if (_controlCode == value)
                {
                    return;
                }
                _controlCode = value;
                RaisePropertyChanged();
            }
        }

        public string TwoStepResultMsg
        {
            get => _twoStepResultMsg;
            set
            {
                if (_twoStepResultMsg == value)
                {
                    return;
                }
                _twoStepResultMsg = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Settable from outside; nothing in this class reads it.
        /// </summary>
        public TwoFactorType TwoFactorType { get; set; }

        public IEnumerable<ComboListItem> InitTypes => Lists.InitTypes;
        
        /// <summary>
        /// Besides notifying its own change, the setter raises SyncImageSource and
        /// HeaderSyncImageSource, because both are computed from this value and would otherwise
        /// show the old image.
        /// </summary>
        public InitTypeEnum SelectedInitType
        {
            get => _selectedInitType ?? (_selectedInitType = InitTypeEnum.Package).Value;
            set
            {
                if (_selectedInitType == value)
                {
                    return;
                }
                _selectedInitType = value;
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(SyncImageSource));
                RaisePropertyChanged(nameof(HeaderSyncImageSource));
            }
        }

        /// <summary>
        /// Image for the selected source. Any InitTypeEnum value not listed here throws
        /// EnumValueNotImplementedException, so a new enum member needs a case here, in
        /// HeaderSyncImageSource and in ExecuteShowSecondPageCommand.
        /// </summary>
        public string SyncImageSource
        {
            get
            {
                switch (SelectedInitType)
                {
                    case InitTypeEnum.MPohoda:
                        return ImageConstants.Mpohoda;
                    case InitTypeEnum.MServer:
                        return ImageConstants.Mserver;
                    case InitTypeEnum.Package:
                        return ImageConstants.Pckg;
                    case InitTypeEnum.Backup:
                        return ImageConstants.BackupInit;
                    default:
                        throw new EnumValueNotImplementedException<InitTypeEnum>(SelectedInitType);
                }
            }
        }
        
        /// <summary>
        /// Overrides the base header image with one chosen by the selected source, using the same
        /// switch and throwing rule as SyncImageSource.
        /// </summary>
        public override string HeaderSyncImageSource
        {
            get
            {
                switch (SelectedInitType)
                {
                    case InitTypeEnum.MPohoda:
                        return ImageConstants.MpohodaHeader;
                    case InitTypeEnum.MServer:
                        return ImageConstants.MserverHeader;
                    case InitTypeEnum.Package:
                        return ImageConstants.PckgHeader;
                    case InitTypeEnum.Backup:
                        return ImageConstants.BackupHeader;
                    default:
                        throw new EnumValueNotImplementedException<InitTypeEnum>(SelectedInitType);
                }
            }
        }

        public IEnumerable<ComboListItem> IdentificationTypes => Lists.UnitIdentificationTypes();

        /// <summary>
        /// The two identifiers are exclusive. Switching to IdentificationNumber drops the typed key
        /// text and resets SynchronizationInfo.Key to Guid.Empty, and switching to Key nulls the
        /// identification number, so only the active one reaches the server sync.
        /// SynchronizationInfo must already exist when this is set.
        /// </summary>
        public UnitIdentificationType SelectedIdentificationType
		{
            get => _selectedIdentificationType;
			set
            {
                if (_selectedIdentificationType == value)
                {
                    return;
                }
                _selectedIdentificationType = value;
                RaisePropertyChanged(nameof(IsIdentificationNumberVisible));

                switch (_selectedIdentificationType)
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

        /// <summary>
        /// Derived only from SelectedIdentificationType, which is why that setter raises this name.
        /// </summary>
        public bool IsIdentificationNumberVisible => SelectedIdentificationType == UnitIdentificationType.IdentificationNumber;

        public ICustomApiUrlViewModelHelper CustomApiUrlHelper => _customApiUrlHelper ?? (_customApiUrlHelper = ContainerProvider.Resolve<ICustomApiUrlViewModelHelper>());

        /// <summary>
        /// Set to false when a login or two-factor step starts and to true only in FinishLogin. The
        /// connect commands read it after login so the company list is loaded only once a login has
        /// finished.
        /// </summary>
        private bool CanLoadCompanies { get; set; }

        #endregion

        #region Constructors

        public InitPageViewModel(INavigationService navigationService)
            : base(navigationService)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Writes the sync type into the active company's stored settings. When no active settings
        /// exist, nothing is written.
        /// </summary>
        private void SetSyncType(SyncTypeEnum syncType)
        {
            var settings = SettingsRepository.GetActiveCompanySettings();
            if (settings != null)
            {
                settings.SyncType = syncType;
                SettingsRepository.Update(settings);
            }
        }
        
        /// <summary>
        /// Picks where to go after an init attempt. On success it navigates relative to the current
        /// page. On failure it shows SynchronizationResultPage only when ResultMessage has text, so
        /// an attempt that ended with an empty message (selection cancelled, license error shown
        /// inline, device-id prompt) leaves the user on this page.
        /// </summary>
        private async Task NavigateAfterInitialization(bool isSecurityActionNeededAfterSync, CompanyInitializationResult companyInitializationResult)
        {
            var navigationParams = new NavigationParameters
            {
                { "SyncResult", ResultMessage.Message }
            };

            if (isSecurityActionNeededAfterSync)
            {
                // Added only when needed; the settings page reads this key to know that a PIN must
                // be set.
                navigationParams.Add("SettingsSecurityActionNeeded", SettingsInvalidValue.PinNullOrEmpty);
            }
		
		    // companyInitializationResult can be null when InitializeCompanyWithNewCompanyUnit
		    // threw, for example with DuplicateCompanyUnitException. Success is therefore read
		    // null-safely inside the callers' finally blocks.
		    if (companyInitializationResult?.Success == true)
		    {
                // Example: if the current URI contains CompanyUnitSelectionPage, the prefix is
                // "../../", so with openCashBoxPage true and no security action the target is
                // "../../CashBoxPage/SynchronizationResultPage". From any other page the prefix is
                // "../".
                var path = NavigationService.GetNavigationUriPath().Contains("CompanyUnitSelectionPage") ? "../../" : "../";
                await NavigationService.NavigateToAsync($"{path}" +
                                                        $"{GetPageNameToNavigateAfterSuccessfullInitialization(companyInitializationResult.OpenCashboxPage, isSecurityActionNeededAfterSync)}/SynchronizationResultPage",
                                                        navigationParams);

                // Published only after the navigation has been awaited, so listeners react once
                // the target page is in place.
                EventSystem.Publish<CompanyOpenedEvent>();
            }
            else if (!string.IsNullOrEmpty(ResultMessage.Message))
            {
                // No relative prefix here, so the result page is pushed on top of this page and
                // the user can go back to the form.
                await NavigationService.NavigateToAsync("SynchronizationResultPage", navigationParams);
            }
        }

        /// <summary>
        /// Order matters: when openCashBoxPage is false the result is BackupPage even if a security
        /// action is needed. SettingsPage is chosen only when the cash box may open and a PIN must
        /// be set.
        /// </summary>
        private string GetPageNameToNavigateAfterSuccessfullInitialization(bool openCashBoxPage, bool isSecurityActionNeededAfterSync)
        {
            if (!openCashBoxPage)
            {
                return "BackupPage";
            }

            if (isSecurityActionNeededAfterSync)
            {
                return "SettingsPage";
            }

            return "CashBoxPage";
        }
        
        /// <summary>
        /// Returns false when no settings are cached. When a security action is needed, it appends
        /// the notice to ResultMessage, forces a PIN check at startup, clears the PIN and saves the
        /// settings, so the user has to set a new PIN. The login path skips this check and always
        /// passes false.
        /// </summary>
        private bool CheckIfSecurityActionNeededAfterSync()
        {
            var settings = CompanyCacheProvider.Settings;
            if (settings == null)
            {
                return false;
            }
            
            var isSecurityActionNeeded = settings.IsSecurityActionNeededAfterSync();
            if (isSecurityActionNeeded)
            {
                ResultMessage.Extend(Strings.SecurityActionNeededAfterSync);
                settings.IsCheckPinAtStartup = true;
                settings.Pin = string.Empty;
                SettingsRepository.Update(settings);
            }

            return isSecurityActionNeeded;
        }

        /// <summary>
        /// Resolves the repository for the given series type and appends each returned message to
        /// ResultMessage. The package and server paths use NumericalSeries, while the login path
        /// uses NumericalSeriesMph.
        /// </summary>
        private void CheckIfExistsActiveNumericalSeries<TNumericalSeries>()
            where TNumericalSeries : INumericalSeries
        {
            var numSerRepository = ContainerProvider.Resolve<INumericalSeriesRepository<TNumericalSeries>>();
            var results = numSerRepository.CheckIfExistsActiveNumericalSeries();
            results.ForEach(ResultMessage.Extend);
        }

        /// <summary>
        /// Exactly one company triggers the connect step automatically. Zero or several show the
        /// selection form, with an empty list in the zero case. The connect call is made after the
        /// busy scope is disposed, so ExecuteConnectToMphCommand opens its own busy scope with this
        /// one already closed.
        /// </summary>
        private async Task LoadAndResolveCompanies()
        {
            var existsSingleCompany = false;
            using (DoWithBusyAction())
            {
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
                            InitPageForm = InitPageFormEnum.MphCompanySelection;
                        }
                    }
                }
                catch (Exception)
                {
                    // Any exception during loading shows the same message that LoadCompanies shows
                    // for a null list.
                    await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Error, ApiStrings.CannotLoadCompanyList, Strings.Ok, null);
                }
            }

            if (existsSingleCompany)
            {
                ExecuteConnectToMphCommand();
            }
        }

        /// <summary>
        /// Returns false only when the service returns null. A list that is empty after removing
        /// companies with a DeletedDate still returns true, so the caller shows the selection form
        /// with no entries.
        /// </summary>
        private async Task<bool> LoadCompanies()
        {
            var isCompanyListLoaded = false;
            var companyList = await AuthenticationService.GetAccountCompanyList();
            if (companyList == null)
            {
                await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Error, ApiStrings.CannotLoadCompanyList, Strings.Ok, null);
            }
            else
            {
                companyList = companyList.Where(c => !c.DeletedDate.HasValue).ToList();
                if (companyList.Any())
                {
                    // The first remaining company is preselected, so a single-company account
                    // passes ValidateMphFormValues without user input.
                    SelectedMphCompanyId = companyList.First().Guid;
                }

                isCompanyListLoaded = true;
                CompanyList = companyList;
            }

            return isCompanyListLoaded;
        }

        /// <summary>
        /// Resets the flag when a login starts, so an earlier finished login cannot trigger company
        /// loading.
        /// </summary>
        public Task InitializeLogin()
        {
            CanLoadCompanies = false;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Resets the flag for the two-factor step as well. The company list loads only if
        /// FinishLogin runs after the code is verified.
        /// </summary>
        public Task InitializeTwoFactorVerification()
        {
            CanLoadCompanies = false;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Supplies the credentials entered in the login form. The password is the value
        /// InitPageForm wipes when the login form is shown.
        /// </summary>
        public string GetUserName()
        {
            return SynchronizationInfo.MphUserName;
        }

        public string GetPassword()
        {
            return SynchronizationInfo.MphPassword;
        }

        /// <summary>
        /// Switches the page to the control-code form, which ConnectToMphControlCodeCommand then
        /// submits.
        /// </summary>
        public void SetPageElementsVisibilityForTwoFactorAuthentication()
        {
            InitPageForm = InitPageFormEnum.MphLoginControlCode;
        }

        /// <summary>
        /// The only place that lets the connect commands go on to LoadAndResolveCompanies.
        /// </summary>
        public Task FinishLogin()
        {
            CanLoadCompanies = true;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Passes null when no result was produced; ExecuteOpenCompany in the base class decides
        /// what to do with that.
        /// </summary>
        private Task OpenCompanyUnitFromInitializationResult(CompanyInitializationResult companyInitializationResult)
        {
            return ExecuteOpenCompany(companyInitializationResult?.CompanyUnitToOpen);
        }

        #endregion

        #region Commands
        
        /// <summary>
        /// ObservesProperty makes Prism re-query CanExecute whenever IsBusy changes, which disables
        /// the command during any busy scope. A null parameter leaves the current form unchanged.
        /// </summary>
        public DelegateCommand<InitPageFormEnum?> ShowFormCommand => _showFormCommand
                                                                     ?? (_showFormCommand = new DelegateCommand<InitPageFormEnum?>(ExecuteShowFormCommand, CanExecuteShowFormCommand)
                                                                                                         .ObservesProperty(() => IsBusy));

        private void ExecuteShowFormCommand(InitPageFormEnum? initPageFormEnum)
        {
            if (initPageFormEnum.HasValue)
            {
                InitPageForm = initPageFormEnum.Value;
            }
        }

        private bool CanExecuteShowFormCommand(InitPageFormEnum? initPageFormEnum) => !IsBusy;

        public DelegateCommand ShowSecondPageCommand => _showSecondPageCommand
                                                            ?? (_showSecondPageCommand = new DelegateCommand(ExecuteShowSecondPageCommand, CanExecuteShowSecondPageCommand)
                                                                                                .ObservesProperty(() => IsBusy));

        /// <summary>
        /// Maps each source to its second form. The package path passes through here too when the
        /// user picks it by hand; a start package skips it because OnNavigatedTo sets the form
        /// directly.
        /// </summary>
        private void ExecuteShowSecondPageCommand()
        {
            switch (SelectedInitType)
            {
                case InitTypeEnum.MPohoda:
                    ExecuteShowFormCommand(InitPageFormEnum.MphLogin);
                    break;

                case InitTypeEnum.MServer:
                    ExecuteShowFormCommand(InitPageFormEnum.MServer);
                    break;

                case InitTypeEnum.Package:
                    ExecuteShowFormCommand(InitPageFormEnum.Package);
                    break;

                case InitTypeEnum.Backup:
                    ExecuteShowFormCommand(InitPageFormEnum.Backup);
                    break;
                    
                default:
                    throw new EnumValueNotImplementedException<InitTypeEnum>(SelectedInitType);
            }
        }

        private bool CanExecuteShowSecondPageCommand() => !IsBusy;

        public DelegateCommand CreateTestCompanyCommand => _createTestCompanyCommand
                                                           ?? (_createTestCompanyCommand = new DelegateCommand(ExecuteCreateTestCompanyCommand, CanExecuteCreateTestCompanyCommand)
                                                                                                  .ObservesProperty(() => IsBusy));

        /// <summary>
        /// The confirmation dialog is shown inside the busy scope, so the other commands stay
        /// disabled while it is open. Cancelling returns early and disposes the scope.
        /// </summary>
        private async void ExecuteCreateTestCompanyCommand()
        {
            using (DoWithBusyAction())
            {
                var confirmation = await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Notification, Strings.ConfirmTestCompanyCreation, Strings.Ok, Strings.Cancel);
                if (!confirmation)
                {
                    return;
                }

                await StartPackageInit(true);
            }
        }

        private bool CanExecuteCreateTestCompanyCommand() => !IsBusy;

        public DelegateCommand LoadPackageCommand => _loadPackageCommand
                                                     ?? (_loadPackageCommand = new DelegateCommand(ExecuteLoadPackageCommand, CanExecuteLoadPackageCommand)
                                                                                        .ObservesProperty(() => IsBusy));

        /// <summary>
        /// Validation runs before the busy scope, so an error dialog appears while the page is
        /// still interactive. BusyMessage is set before DoWithBusyAction so the busy indicator
        /// shows the package text from the start.
        /// </summary>
        private async void ExecuteLoadPackageCommand()
        {
            var isFormValid = await ValidatePackageFormValues();
            if (!isFormValid)
            {
                return;
            }

            BusyMessage = Strings.InitializingLoadPackage;
            using (DoWithBusyAction())
            {
                await StartPackageInit(false);
            }
        }

        private bool CanExecuteLoadPackageCommand() => !IsBusy;

        /// <summary>
        /// The customer id is the only required field for a package; both the file picker and the
        /// test company go through here or CreateTestCompanyCommand.
        /// </summary>
        private async Task<bool> ValidatePackageFormValues()
        {
            if (string.IsNullOrEmpty(SynchronizationInfo.CustomerId))
            {
                await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Error, Strings.EnterCustomerId, Strings.Ok, null);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Failure to reach external storage stops the import before the loader is called, with no
        /// navigation. If the loader throws (for example DuplicateCompanyUnitException rethrown
        /// from InitializePackageCompany), the finally block still logs, logs out the admin and
        /// navigates; the exception then propagates, so OpenCompanyUnitFromInitializationResult
        /// runs only when the loader returns.
        /// </summary>
        private async Task StartPackageInit(bool isTestCompany)
        {
            IsLicenseErrorVisible = false;

            PackageManager importManager;
            try
            {
                importManager = new PackageManager();
                importManager.Initialize(isTestCompany, BusyMessageProgress);
            }
            catch (InaccessibleExternalStorageException ex)
            {
                DependencyService.Get<IDialogService>().ShowNotification(ex.Message);
                return;
            }

            CompanyInitializationResult companyInitializationResult = null;
            try
            {
                // The lambda captures isTestCompany and importManager, so the loader runs
                // InitializePackageCompany with the manager already set up above.
                companyInitializationResult = await ContainerProvider.Resolve<INewCompanyUnitLoader>().InitializeCompanyWithNewCompanyUnit(() => InitializePackageCompany(isTestCompany, importManager), SyncTypeEnum.Package);
            }
            finally
            {
                AppCenterEventService.InvokeEvent(new AppCenterSyncEventParams(SyncTypeEnum.Package, true));

                // The admin is logged out before the security check and navigation, on success and
                // failure alike.
                UserProvider.LogOutAdmin();
                var isSecurityActionNeededAfterSync = CheckIfSecurityActionNeededAfterSync();
            
                await NavigateAfterInitialization(isSecurityActionNeededAfterSync, companyInitializationResult);
            }

            await OpenCompanyUnitFromInitializationResult(companyInitializationResult);
        }

        /// <summary>
        /// Starts by clearing ResultMessage. Each early return (package declined, unzip failed,
        /// license refused) leaves Success false and the message empty, so
        /// NavigateAfterInitialization stays on this page. The test company skips selection and
        /// unzip, and its password stays null.
        /// </summary>
        private async Task<CompanyInitializationResult> InitializePackageCompany(bool isTestCompany, PackageManager importManager)
        {
            ResultMessage.Clean();
            var initializationResult = new CompanyInitializationResult();
            
            try
            {
                string password = null;

                if (!isTestCompany)
                {
                    var (packageSelected, selectedPackagePath) = await SelectPackage();
                    if (!packageSelected)
                    {
                        return initializationResult;
                    }
                    
                    // Clears the file service's package temp path before unzipping, so the unzip
                    // does not use a location left from an earlier package.
                    DependencyService.Get<IFileService>().UnsetPackageTempPath();

                    // Item1 reports success and Item2 carries the package password, which is kept
                    // until SavePackagePassword is called after the agendas are imported.
                    var packageUnzipped = await importManager.UnzipPackage(selectedPackagePath, null);
                    if (!packageUnzipped.Item1)
                    {
                        return initializationResult;
                    }
                    password = packageUnzipped.Item2;
                }

                // The customer id entered on the form is passed here; ValidatePackageFormValues
                // has already made sure it is not empty, except for the test company path, which
                // skips that check.
                await importManager.InitializeCompany(false, SynchronizationInfo.CustomerId);

                //check licence
                var (licenceOk, openCashBoxPage) = await CheckPackageLicense();

                // When the license refuses, CheckPackageLicense has already deleted the new
                // company and settings, so nothing more is undone here.
                if (!licenceOk)
                {
                    return initializationResult;
                }
                
                initializationResult.OpenCashboxPage = openCashBoxPage;

                // The agenda import result is turned into a message only for real packages; the
                // test company gets the welcome text instead.
                var synchronizationResult = await importManager.InitializeAgendas();
                
                BusyMessage = Strings.SynchronizationFinished;
                SetSyncType(SyncTypeEnum.Package);

                if (!isTestCompany)
                {
                    await importManager.SavePackageImportToHistory();
                
                    var (warningMessage, contentMessage) = SynchronizationHelper.GetSynchronizationMessage(synchronizationResult, false);
                    ResultMessage.Extend(warningMessage);
                    ResultMessage.Extend(contentMessage);
                }
                else
                {
                    ResultMessage.Extend(Strings.WelcomeScreenText);
                }
                
                await importManager.SavePackagePassword(password);
                
                // Clearing the start path makes a later visit to this page use the file picker
                // instead of repeating this import.
                StartPackagePath = null;
                CheckIfExistsActiveNumericalSeries<NumericalSeries>();

                initializationResult.Success = true;
            }
            catch (DuplicateCompanyUnitException)
            {
                throw;
            }
            catch (SynchronizationException ex)
            {
                initializationResult.Exception = ex;
                ResultMessage.Extend(ex.Message);
            }
            catch (Exception ex)
            {
                initializationResult.Exception = ex;
                ExceptionService.LogException(ex);
                ResultMessage.Extend(Strings.ImportFail);
            }
            finally
            {
                // Runs on every exit, including early returns and the rethrow, so the unzipped
                // temp files never outlive the attempt.
                importManager.DeleteTempDirectory();
            }

            return initializationResult;
        }

        /// <summary>
        /// Reads the company and settings just created by InitializeCompany from
        /// CompanyCacheProvider, so it must run after that call. When the directive refuses, the
        /// new records are removed and ActiveCompanyChangedEvent tells other views the active
        /// company changed. On success the check is saved through the company database connection.
        /// </summary>
        private async Task<(bool ContinueInit, bool OpenCashBoxPage)> CheckPackageLicense()
        {
            //licence
            var licenseService = new InitLicenseService(CompanyCacheProvider.ActiveCompany, CompanyCacheProvider.Settings);
            await licenseService.CheckLicense();
            
            var licenceProgramFlowDirective = await licenseService.GetLicenceProgramFlowDirective();
            if (!licenceProgramFlowDirective.ContinueInit)
            {
                if (licenceProgramFlowDirective.ShowError)
                {
                    IsLicenseErrorVisible = true;
                    LicenseError = licenceProgramFlowDirective.ErrorMessage;
                }
                
                //we remove new company
                SettingsRepository.Delete(CompanyCacheProvider.Settings.Id);
                ContainerProvider.Resolve<CompanyRepository>().Delete(CompanyCacheProvider.ActiveCompany.Id);
                //refresh cashbox menu by event
                EventSystem.Publish<ActiveCompanyChangedEvent>();
                // (false, false) makes the caller return before OpenCashboxPage or Success is set.
                return (false, false);
            }
            var openCashBoxPage = licenceProgramFlowDirective.OpenCashBoxPage;
            //save licence check
            licenseService.SaveLicenseCheck(CompanyCacheProvider.ActiveCompany, ContainerProvider.Resolve<ISingletonConnectionProvider<ICompanyDatabase>>().GetConnection());

            return (true, openCashBoxPage);
        }

        /// <summary>
        /// A start package needs the user's confirmation; declining clears StartPackagePath.
        /// Accepting copies the file into a temp directory and imports the copy. Without a start
        /// package the file picker opens, filtered to PackageFileExtension and starting in
        /// DocumentsPath. An empty path from either branch shows a notice and returns false.
        /// </summary>
        private async Task<(bool packageSelected, string path)> SelectPackage()
        {
            string packagePath;
            if (!string.IsNullOrWhiteSpace(StartPackagePath))
            {
                packagePath = StartPackagePath;

                var packageName = packagePath;
                if (Device.RuntimePlatform == Device.iOS)
                {
                    //iOS adds random path text to selected file, so we want to show only file name to user
                    packageName = Path.GetFileName(packageName);
                }
                
                // The file name is put on its own line inside the StartImport text by prefixing it
                // with Environment.NewLine.
                var confirmation = await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Notification, string.Format(Strings.StartImport, Environment.NewLine + packageName), Strings.Yes, Strings.No);
                if (!confirmation)
                {
                    StartPackagePath = null;
                    return (false, packagePath);
                }
                packagePath = await DependencyService.Get<IFileService>().CopyFileToTempDir(packagePath, null);
            }
            else
            {
                var fileService = DependencyService.Get<IFileService>();
                // The picker runs through ExecuteWithAssociatedControlId with the import button's
                // resource name, which ties the picker call to that control.
                packagePath = await ContainerProvider.Resolve<IControlIdService>().ExecuteWithAssociatedControlId(() => fileService.SelectFileIntent(PackageManager.PackageFileExtension, fileService.DocumentsPath), nameof(Strings.ImportPackageButton));
            }

            if (string.IsNullOrWhiteSpace(packagePath))
            {
                await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Notification, Strings.PackageNotSelected, Strings.Ok, null);
                // The path is returned even on failure, but the caller reads only the flag.
                return (false, packagePath);
            }

            return (true, packagePath);
        }

        public DelegateCommand ConnectToMServerCommand => _connectToMServerCommand
                                                          ?? (_connectToMServerCommand = new DelegateCommand(ExecuteConnectToMServerCommand, CanExecuteConnectToMServerCommand)
                                                                                               .ObservesProperty(() => IsBusy));

        /// <summary>
        /// Same order as the package command: validate outside the busy scope, set the busy text,
        /// then run the init inside the scope.
        /// </summary>
        private async void ExecuteConnectToMServerCommand()
        {
            var isFormValid = await ValidateMserverFormValues();
            if (!isFormValid)
            {
                return;
            }

            BusyMessage = Strings.InitializingSynchronizationWithMServer;
            using (DoWithBusyAction())
            {
                await StartMserverInit();
            }
        }

        private bool CanExecuteConnectToMServerCommand() => !IsBusy;

        /// <summary>
        /// Checks run in a fixed order, and the first failure shows its dialog and returns false. A
        /// key typed as text is parsed here, and a valid Guid is written into
        /// SynchronizationInfo.Key as a side effect. The address prefilled by OnNavigatedTo
        /// (BlankHttpAddress) counts as not entered.
        /// </summary>
        private async Task<bool> ValidateMserverFormValues()
        {
            if (string.IsNullOrEmpty(SynchronizationInfo.CustomerId))
            {
                await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Error, Strings.EnterCustomerId, Strings.Ok, null);
                return false;
            }

            switch (SelectedIdentificationType)
            {
                case UnitIdentificationType.IdentificationNumber:
                    if (string.IsNullOrEmpty(SynchronizationInfo.IdentificationNumber))
                    {
                        await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Error, Strings.EnterIdentificationNumber, Strings.Ok, null);
                        return false;
                    }

                    break;
                case UnitIdentificationType.Key:
                    if (string.IsNullOrEmpty(KeyCandidate))
                    {
                        await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Error, Strings.EnterKey, Strings.Ok, null);
                        return false;
                    }

                    // Example: "abc" fails TryParse and shows InvalidKeyFormat; a well-formed Guid
                    // string is stored, and validation continues with the cash box name.
                    if (Guid.TryParse(KeyCandidate, out var key))
                    {
                        SynchronizationInfo.Key = key;
                    }
                    else
                    {
                        await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Error, Strings.InvalidKeyFormat, Strings.Ok, null);
                        return false;
                    }

                    break;
                default:
                    break;
            }
            if (string.IsNullOrEmpty(SynchronizationInfo.CashBoxName))
            {
                await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Error, Strings.EnterCashBoxName, Strings.Ok, null);
                return false;
            }
            if (string.IsNullOrEmpty(SynchronizationInfo.ServerAddress) || SynchronizationInfo.ServerAddress == Strings.BlankHttpAddress)
            {
                await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Error, Strings.EnterServerAddress, Strings.Ok, null);
                return false;
            }
            // The port must pass NetValidationUtils.IsPort before the combined address and port
            // are checked as one URI.
            if (!NetValidationUtils.IsPort(SynchronizationInfo.ServerPort))
            {
                await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Error, Strings.PortOutOfRange, Strings.Ok, null);
                return false;
            }
            if (!SynchronizationHelper.CheckMServerUri(SynchronizationInfo.ServerAddress, SynchronizationInfo.ServerPort))
            {
                // The failure dialog shows the URI built from address and port, so the user sees
                // what was rejected.
                var mServerUri = SynchronizationHelper.GetMServerUri(SynchronizationInfo.ServerAddress, SynchronizationInfo.ServerPort);
                var message = string.Format(Strings.NotValidUriForMServer, mServerUri);
                await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Error, message, Strings.Ok, null);
                return false;
            }

            return true;
        }
        
        /// <summary>
        /// Unlike the package path, ResultMessage is cleared here in the caller rather than inside
        /// the delegate. The finally block and the open step follow the same rules as
        /// StartPackageInit.
        /// </summary>
        private async Task StartMserverInit()
        {
            ResultMessage.Clean();
            CompanyInitializationResult companyInitializationResult = null;
            IsLicenseErrorVisible = false;

            try
            {
                companyInitializationResult = await ContainerProvider.Resolve<INewCompanyUnitLoader>().InitializeCompanyWithNewCompanyUnit(InitializeMserverCompany, SyncTypeEnum.MServer);
            }
            finally
            {
                AppCenterEventService.InvokeEvent(new AppCenterSyncEventParams(SyncTypeEnum.MServer, true));

                UserProvider.LogOutAdmin();
                var isSecurityActionNeededAfterSync = CheckIfSecurityActionNeededAfterSync();
            
                await NavigateAfterInitialization(isSecurityActionNeededAfterSync, companyInitializationResult);
            }
            
            await OpenCompanyUnitFromInitializationResult(companyInitializationResult);
        }

        /// <summary>
        /// The license decision comes from the sync manager after Synchronize, not from a separate
        /// check. A refused license returns with the error shown inline and an empty ResultMessage,
        /// so the user stays on the form. Success also requires CompanyCacheProvider.ActiveCompany
        /// to be set after sync.
        /// </summary>
        private async Task<CompanyInitializationResult> InitializeMserverCompany()
        {
            var initializationResult = new CompanyInitializationResult();
            
            try
            {
                var phSyncManager = new InitPhSyncManager();
                phSyncManager.Initialize(SynchronizationInfo, BusyMessageProgress);

                var synchronizationResult = await phSyncManager.Synchronize();
                if (!phSyncManager.LicenceProgramFlowDirective.ContinueInit)
                {
                    if (phSyncManager.LicenceProgramFlowDirective.ShowError)
                    {
                        IsLicenseErrorVisible = true;
                        LicenseError = phSyncManager.LicenceProgramFlowDirective.ErrorMessage;
                    }

                    return initializationResult;
                }

                initializationResult.OpenCashboxPage = phSyncManager.LicenceProgramFlowDirective.OpenCashBoxPage;
                
                BusyMessage = Strings.SynchronizationFinished;
                SetSyncType(SyncTypeEnum.MServer);

                if (CompanyCacheProvider.ActiveCompany == null)
                {
                    // This path fails with text in ResultMessage, so NavigateAfterInitialization
                    // shows SynchronizationResultPage.
                    ResultMessage.Extend(Strings.CreateCompanyFailed);
                    return initializationResult;
                }
                
                var (warningMessage, contentMessage) = SynchronizationHelper.GetSynchronizationMessage(synchronizationResult, true);
                ResultMessage.Extend(warningMessage);
                ResultMessage.Extend(contentMessage);

                CheckIfExistsActiveNumericalSeries<NumericalSeries>();

                initializationResult.Success = true;
            }
            catch (DuplicateCompanyUnitException)
            {
                throw;
            }
            catch (SynchronizationException ex)
            {
                initializationResult.Exception = ex;
                // Only a WrongDeviceId error nested as the inner exception triggers the prompt.
                // Choosing Change sets OverWriteDeviceId on the shared SynchronizationInfo, where
                // it stays for a later connect. This branch adds nothing to ResultMessage, so no
                // result page is shown.
                if (ex.InnerException is SynchronizationException innerEx && innerEx.SynchronizationExceptionType == SynchronizationExceptionType.WrongDeviceId)
                {
                    var confirmation = await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Notification, innerEx.Message, Strings.Change, Strings.Keep);
                    if (confirmation)
                    {
                        OverWriteDeviceGuid();
                    }
                }
                else
                {
                    ResultMessage.Extend(ex.Message);
                }
            }
            catch (Exception ex)
            {
                initializationResult.Exception = ex;
                ExceptionService.LogException(ex);
                ResultMessage.Extend(Strings.ConnectionToMServerFailed);
            }

            return initializationResult;
        }

        /// <summary>
        /// Sets the flag first, then shows the notice; the caller does not await this method.
        /// </summary>
        private async void OverWriteDeviceGuid()
        {
            SynchronizationInfo.OverWriteDeviceId = true;
            
            await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Notification, Strings.DeviceIdWasChanged, Strings.Ok, null);
        }

        public DelegateCommand ConnectToMphUnitSelectionCommand => _connectToMphUnitSelectionCommand
                                                                 ?? (_connectToMphUnitSelectionCommand = new DelegateCommand(ExecuteConnectToMphUnitSelectionCommand,
                                                                                                                    CanExecuteConnectToMphUnitSelectionCommand)
                                                                                                                 .ObservesProperty(() => IsBusy));

        /// <summary>
        /// Logs in first. The company list loads only if the login callbacks ended with
        /// FinishLogin; otherwise, for example when a control code is required, the page stays on
        /// whatever form the callbacks set.
        /// </summary>
        private async void ExecuteConnectToMphUnitSelectionCommand()
        {
            await this.LoginToMph();
            if (CanLoadCompanies)
            {
                await LoadAndResolveCompanies();
            }
        }

        private bool CanExecuteConnectToMphUnitSelectionCommand() => !IsBusy;

        public DelegateCommand ConnectToMphCommand => _connectToMphCommand
                                                      ?? (_connectToMphCommand = new DelegateCommand(ExecuteConnectToMphCommand, CanExecuteConnectToMphCommand)
                                                                                         .ObservesProperty(() => IsBusy));

        /// <summary>
        /// Requires a selected company. LoadAndResolveCompanies also calls this directly when the
        /// account has exactly one company.
        /// </summary>
        private async void ExecuteConnectToMphCommand()
        {
            var isFormValid = await ValidateMphFormValues();
            if (!isFormValid)
            {
                return;
            }

            BusyMessage = Strings.InitializingSynchronizationWithMPohoda;
            using (DoWithBusyAction())
            {
                await StartMphInit();
            }
        }

        private bool CanExecuteConnectToMphCommand() => !IsBusy;

        /// <summary>
        /// Differs from the other paths: there is no admin logout and no security check, and false
        /// is always passed as the security flag.
        /// </summary>
        private async Task StartMphInit()
        {
            ResultMessage.Clean();
            CompanyInitializationResult companyInitializationResult = null;
           
            try
            {
                companyInitializationResult = await ContainerProvider.Resolve<INewCompanyUnitLoader>().InitializeCompanyWithNewCompanyUnit(InitializeMphCompany, SyncTypeEnum.MPohoda);
            }
            finally
            {
                AppCenterEventService.InvokeEvent(new AppCenterSyncEventParams(SyncTypeEnum.MPohoda, true));

                await NavigateAfterInitialization(false, companyInitializationResult);
            }
            
            await OpenCompanyUnitFromInitializationResult(companyInitializationResult);
        }

        /// <summary>
        /// The steps must run in this order. The selected company id is stored on the active unit,
        /// the device assignment is checked, and only then is the license checked. The license is
        /// evaluated on a new Company whose LicenseHash is computed from itself and on settings
        /// marked as MPohoda sync, before any sync. The check is saved against the synced
        /// ActiveCompany only after sync confirms it exists.
        /// </summary>
        private async Task<CompanyInitializationResult> InitializeMphCompany()
        {
            var initializationResult = new CompanyInitializationResult();
            
            try
            {
                await ContainerProvider.Resolve<ICompanyUnitUpdater>().SetCompanyId(ContainerProvider.Resolve<IActiveCompanyUnitCache>().ActiveCompanyUnit, SelectedMphCompanyId.Value);
                
                // SingleOrDefault returns null when no listed company matches the id, and the
                // device assignment then receives a null name.
                var mphCompany = CompanyList.SingleOrDefault(c => c.Guid == SelectedMphCompanyId)?.CompanyName;
                
                var deviceAssignmentService = ContainerProvider.Resolve<IDeviceAssignmentService>();
                deviceAssignmentService.Initialize(SynchronizationInfo, mphCompany);

                var assigned = await deviceAssignmentService.CheckCurrentDeviceAssignmentAndTryAssignIfNeeded();
                // A failed assignment returns with an empty ResultMessage, leaving the user on the
                // current form.
                if (!assigned)
                {
                    return initializationResult;
                }

                // The error from an earlier attempt is cleared before the new license check can
                // set it again.
                IsLicenseErrorVisible = false;
                LicenseError = string.Empty;
                
                BusyMessage = Strings.LicenseCheck;
                var company = new Company();
                company.LicenseHash = company.GetLicenseHashAsString();

                var settings = new Settings
                {
                    SyncType = SyncTypeEnum.MPohoda
                };

                var licenseService = new InitLicenseService(company, settings);
                await licenseService.CheckLicense();
                
                var licenceProgramFlowDirective = await licenseService.GetLicenceProgramFlowDirective();
                if (!licenceProgramFlowDirective.ContinueInit)
                {
                    if (licenceProgramFlowDirective.ShowError)
                    {
                        IsLicenseErrorVisible = true;
                        LicenseError = licenceProgramFlowDirective.ErrorMessage;
                    }

                    EventSystem.Publish<ActiveCompanyChangedEvent>();
                    
                    // The directive can send the user back to the login form, which also wipes the
                    // stored password through InitPageForm.
                    if (licenceProgramFlowDirective.ShowLoginForm)
                    {
                        ExecuteShowFormCommand(InitPageFormEnum.MphLogin);
                    }

                    return initializationResult;
                }
                
                initializationResult.OpenCashboxPage = licenceProgramFlowDirective.OpenCashBoxPage;

                var syncManager = new MphSyncManager();
                syncManager.Initialize(SynchronizationInfo, BusyMessageProgress);

                var synchronizationResult = await syncManager.Synchronize();
                BusyMessage = Strings.SynchronizationFinished;

                if (CompanyCacheProvider.ActiveCompany == null)
                {
                    ResultMessage.Extend(Strings.CreateCompanyFailed);
                    return initializationResult;
                }
                licenseService.SaveLicenseCheck(CompanyCacheProvider.ActiveCompany, ContainerProvider.Resolve<ISingletonConnectionProvider<ICompanyDatabase>>().GetConnection());

                var (warningMessage, contentMessage) = SynchronizationHelper.GetSynchronizationMessage(synchronizationResult, false);
                ResultMessage.Extend(warningMessage);
                ResultMessage.Extend(contentMessage);
                
                CheckIfExistsActiveNumericalSeries<NumericalSeriesMph>();

                initializationResult.Success = true;
            } 
            catch (DuplicateCompanyUnitException)
            {
                throw;
            }
            catch (UnauthenticatedException ex)
            {
                initializationResult.Exception = ex;
                await ex.ShowException();
                ExecuteShowFormCommand(InitPageFormEnum.MphLogin);
            }
            catch (SynchronizationException ex)
            {
                // Here sync errors are logged as well as shown, while the server path only shows
                // them.
                initializationResult.Exception = ex;
                ExceptionService.LogException(ex);
                ResultMessage.Extend(ex.Message);
            }
            catch (Exception ex)
            {
                initializationResult.Exception = ex;
                ExceptionService.LogException(ex);
                ResultMessage.Extend(Strings.ConnectionToMPohodaFailed);
            }

            return initializationResult;
        }
        
        /// <summary>
        /// Only the company choice is checked; credentials were already used during login.
        /// </summary>
        private async Task<bool> ValidateMphFormValues()
        {
            if (!SelectedMphCompanyId.HasValue)
            {
                await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Error, Strings.SelectCompany, Strings.Ok, null);
                return false;
            }
            
            return true;
        }

        public DelegateCommand ConnectToMphControlCodeCommand => _connectToMphControlCodeCommand
                                                         ?? (_connectToMphControlCodeCommand = new DelegateCommand(ExecuteConnectToMphControlCodeCommand,
                                                         CanExecuteConnectToMphControlCodeCommand)
                                                                                                                 .ObservesProperty(() => IsBusy));

        /// <summary>
        /// Same flow as ExecuteConnectToMphUnitSelectionCommand, but it submits the control code
        /// instead of the password.
        /// </summary>
        private async void ExecuteConnectToMphControlCodeCommand()
        {
            await this.VerifyTwoFactorAuthenticationCode();
            if (CanLoadCompanies)
            {
                await LoadAndResolveCompanies();
            }
        }

        private bool CanExecuteConnectToMphControlCodeCommand() => !IsBusy;

        public DelegateCommand ShowHelpPageCommand => _showHelpCommand
                                                                 ?? (_showHelpCommand = new DelegateCommand(ExecuteShowHelpPage, CanExecuteShowHelpPageCommand)
                                                                                                                 .ObservesProperty(() => IsBusy));

        /// <summary>
        /// The busy scope covers the navigation, so the other commands stay disabled until it
        /// completes.
        /// </summary>
        private async void ExecuteShowHelpPage()
        {
            using (DoWithBusyAction())
            {
                await NavigationService.NavigateToAsync("HelpPage");
            }
        }
        
        private bool CanExecuteShowHelpPageCommand() => !IsBusy;

        public DelegateCommand RestoreCommand => _restoreCommand
                                                 ?? (_restoreCommand = new DelegateCommand(ExecuteRestoreCommand, CanExecuteRestoreCommand)
                                                                                    .ObservesProperty(() => IsBusy));

        /// <summary>
        /// Restore keeps its own dialog and opens the restored unit even after an error. The unit
        /// is null when the restore failed before returning a result. This command observes
        /// IsBusy, so it is disabled while another init is running.
        /// </summary>
        private async void ExecuteRestoreCommand()
        {
            RestoreResult restoreResult = null;
            
            using (DoWithBusyAction())
            {
                await TryExecute(async () =>
                {
                    var initRestoreService = ContainerProvider.Resolve<IInitRestoreService>();
                    // The restore service reports to the busy text and to a separate progress
                    // message.
                    initRestoreService.Initialize(BusyMessageProgress, ProgressMessageProgress);
                    var res = await initRestoreService.Restore();
                    
                    restoreResult = res;
                    // The dialog appears only when the result carries an exception, and it shows
                    // the restore's own message rather than ResultMessage.
                    if (restoreResult.Exception != null)
                    {
                        await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Notification, restoreResult.ResultMessage, Strings.Ok, null);
                    }
                });
            }
            
            // Runs after the busy scope is disposed. A null restoreResult, when the restore
            // produced no result, passes null to ExecuteOpenCompany.
            await ExecuteOpenCompany(restoreResult?.CompanyUnitToOpen);
        }

        private bool CanExecuteRestoreCommand() => !IsBusy;

        #endregion

        #region Lifecycle

        /// <summary>
        /// SynchronizationInfo is created only on the first visit, so values typed earlier survive
        /// a return to this page. A start package URI overrides the selected source and form and is
        /// deleted after being read, so it is used only once. Otherwise the source selection form
        /// is shown only when no form was chosen before.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            
            if (SynchronizationInfo == null)
            {
                // The address is prefilled with BlankHttpAddress, which ValidateMserverFormValues
                // treats as not entered.
                SynchronizationInfo = new SynchronizationInfo
                {
                    ServerAddress = Strings.BlankHttpAddress,
                    NextSynchronizationNumber = 1
                };
            }

            StartPackagePath = DependencyService.Get<IPackageService>().GetStartPackageUri();
            if (!string.IsNullOrWhiteSpace(StartPackagePath))
            {
                // The source is set before the form so the images match the package form when it
                // appears.
                SelectedInitType = InitTypeEnum.Package;
                InitPageForm = InitPageFormEnum.Package;
                DependencyService.Get<IPackageService>().DeleteStartPackageUri();
            }
            else if (!InitPageForm.HasValue)
            {
                InitPageForm = InitPageFormEnum.SyncTypeSelection;
            }
        }

        #endregion
    }
}
