/*
 * Drives the app's root page and its side menu. It holds the header data (active company, user
 * label, admin icons), the menu item collection and the grouped company units, and it exposes
 * busy-aware commands for toggling admin login, opening menu pages and creating, switching or
 * deleting company units. Every navigation request first goes through CheckIfNavigationIsEnabled,
 * which inspects the pages on NavigationMenu's stack for a vetoing view model, a busy form or
 * unsaved changes. OnNavigatedTo fills the header, menu and unit groups, then subscribes once to
 * app events that keep them current, and Destroy detaches those handlers. Menu navigation either
 * pops back to a page already on the stack or pushes a new page under NavigationMenu.
 */
namespace ralsaLio.ViewModels
{
    using global::Prism.Commands;
    using global::Prism.Events;
    using global::Prism.Navigation;
    using global::Xamarin.Forms;
    using ralsaLio.Api.Services;
    using ralsaLio.AppProperties;
    using ralsaLio.Constants;
    using ralsaLio.Events;
    using ralsaLio.Menu;
    using ralsaLio.Menu.ItemCollections;
    using ralsaLio.Menu.Items;
    using ralsaLio.Models;
    using ralsaLio.Models.Documents.SaleVoucher;
    using ralsaLio.Models.GlobalDatabase.Tables;
    using ralsaLio.Models.GridRowGroups.CompanyUnit;
    using ralsaLio.MultiUnitSupport;
    using ralsaLio.MultiUnitSupport.Results;
    using ralsaLio.Navigation;
    using ralsaLio.Providers;
    using ralsaLio.Resources;
    using ralsaLio.SecureStorage;
    using ralsaLio.SecureStorage.ServerCredentials;
    using ralsaLio.Services;
    using ralsaLio.Utils;
    using ralsaLio.ViewModels.BaseViewModels;
    using ralsaLio.ViewModels.Interfaces;
    using ralsaLio.Views;
    using Newtonsoft.Json;
    using Velsara.Common.Extensions;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Xamarin.Essentials;

    /// <summary>
    /// Each command wraps its work in DoWithBusyAction and observes IsBusy, so while one command is
    /// running every command here reports CanExecute false.
    /// </summary>
    public class RootPageViewModel : ViewModelWithBusyFlagSupportBase
    {
        #region Fields

        /// <summary>
        /// Stops SubscribeEvents from registering handlers twice when OnNavigatedTo runs again.
        /// UnsubscribeEvents resets it.
        /// </summary>
        private bool areEventsSubscribed;

        // Event tokens
        private SubscriptionToken startPackageUriSetEventToken;
        /// <summary>
        /// Each token set in SubscribeEvents is kept so that UnsubscribeEvents can detach that
        /// exact handler.
        /// </summary>
        private SubscriptionToken companyNameChangedEventToken;
        private SubscriptionToken companyOpenedEventToken;
        private SubscriptionToken companyClosedEventToken;
        private SubscriptionToken adminExistsChangedEventToken;
        private SubscriptionToken userIsAdminChangedToken;
        private SubscriptionToken userNameChangedToken;
        private SubscriptionToken mphUserNameChangedToken;
        private SubscriptionToken companyUnitDeletedEventToken;
        private SubscriptionToken companyUnitCreatedEventToken;
        private SubscriptionToken companyUnitUpdatedEventToken;

        // Header Properties Backers
        private Company company;
        private string userName;

        /// <summary>
        /// SetMenuItems replaces this whole collection when the company or sync type changes; it is
        /// not edited item by item.
        /// </summary>
        private MenuItemCollectionBase menuItems;
        private bool isMenuOpened;
        private bool areCompanyUnitsVisible;

        /// <summary>
        /// Built once in OnNavigatedTo. After that, the unit and user-name event handlers change it
        /// in place instead of rebuilding it.
        /// </summary>
        private CompanyUnitGroupCollection companyUnitGroups;

        // Command
        private DelegateCommand changeUserCommand;
        /// <summary>
        /// Each command is created lazily by its property getter and then cached in its field.
        /// </summary>
        private DelegateCommand<IMenuItem> openPageCommand;
        private DelegateCommand openCloseCompanyUnitsCommand;
        private DelegateCommand createNewCompanyUnitCommand;
        private DelegateCommand<CompanyUnit> changeCompanyUnitCommand;
        private DelegateCommand<CompanyUnit> deleteCompanyUnitCommand;

        #endregion Fields

        #region Properties

        public INavigationService NavigationService { get; }

        #region Header Propeties

        /// <summary>
        /// HamburgerIcon, UserIcon and IsMenuHeaderVisible have no backing fields and depend on
        /// Company or the admin state, so the setter notifies them too. There is no equality check,
        /// so assigning the same company still refreshes the icons, which OnUserIsAdminChanged
        /// relies on.
        /// </summary>
        public Company Company
        {
            get { return company; }
            set
            {
                company = value;

                RaisePropertyChanged(nameof(Company));
                RaisePropertyChanged(nameof(HamburgerIcon));
                RaisePropertyChanged(nameof(UserIcon));
                RaisePropertyChanged(nameof(IsMenuHeaderVisible));
            }
        }

        /// <summary>
        /// Evaluated on every read. It reflects a change of UserProvider.IsAdmin only after a
        /// Company notification makes the view read it again.
        /// </summary>
        public ImageSource HamburgerIcon => ImageSource.FromFile(UserProvider.IsAdmin ? ImageConstants.MenuIconAdmin : ImageConstants.MenuIcon);

        public string UserIcon => UserProvider.IsAdmin ? ImageConstants.UserAdmin : ImageConstants.User;

        /// <summary>
        /// The header stays hidden while no company is open, for example after CompanyClosedEvent
        /// sets Company from a null ActiveCompany.
        /// </summary>
        public bool IsMenuHeaderVisible => Company != null;

        public string UserName
        {
            get { return userName; }
            set
            {
                if (userName == value)
                {
                    return;
                }

                userName = value;

                RaisePropertyChanged(nameof(UserName));
            }
        }

        #endregion Header Propeties

        public MenuItemCollectionBase MenuItems
        {
            get { return menuItems; }
            set
            {
                menuItems = value;
                RaisePropertyChanged(nameof(MenuItems));
            }
        }

        public NavigationMenu NavigationMenu { get; set; }

        #endregion Properties

        public RootPageViewModel(INavigationService navigationService)
        {
            NavigationService = navigationService;
        }

        #region UI Properties Getter/ Setters

        /// <summary>
        /// The equality guard means the refresh event and the keyboard dismissal happen once per
        /// opening, not on every binding write. Closing the menu only raises the notification.
        /// </summary>
        public bool IsMenuOpened
        {
            get { return isMenuOpened; }
            set
            {
                if (isMenuOpened == value)
                {
                    return;
                }

                isMenuOpened = value;

                RaisePropertyChanged(nameof(IsMenuOpened));

                if (isMenuOpened)
                {
                    EventSystem.Publish<RefreshDelayedDocumentsCountEvent>();

                    DependencyService.Get<IApplicationService>().DismissKeyboard();
                }
            }
        }

        public bool AreCompanyUnitsVisible
        {
            get { return areCompanyUnitsVisible; }
            set
            {
                if (areCompanyUnitsVisible == value)
                {
                    return;
                }

                areCompanyUnitsVisible = value;
                RaisePropertyChanged(nameof(AreCompanyUnitsVisible));
            }
        }

        public CompanyUnitGroupCollection CompanyUnitGroups
        {
            get { return companyUnitGroups; }
            set
            {
                companyUnitGroups = value;
                RaisePropertyChanged(nameof(CompanyUnitGroups));
            }
        }

        #endregion UI Properties Getter/ Setters

        #region Commands

        public DelegateCommand ChangeUserCommand => changeUserCommand ??
            (changeUserCommand = new DelegateCommand(ExecuteChangeUserCommand, CanExecuteChangeUserCommand)
            .ObservesProperty(() => IsBusy));

        /// <summary>
        /// Toggles admin mode. A non-admin user is asked to log in as admin, and an admin is logged
        /// out. The check passes a null target, so pages cannot be matched by type, and every dirty
        /// page on the stack must be confirmed before the switch.
        /// </summary>
        private async void ExecuteChangeUserCommand()
        {
            using (DoWithBusyAction())
            {
                await TryExecute(async () =>
                {
                    List<Page> pageNavigationStack = GetPageNavigationStack();

                    if (!await CheckIfNavigationIsEnabled(pageNavigationStack, null))
                    {
                        return;
                    }

                    if (!UserProvider.IsAdmin)
                    {
                        await UserProvider.TryLogInAdmin();
                    }
                    else
                    {
                        await UserProvider.TryLogOutAdmin();
                    }
                });
            }
        }

        /// <summary>
        /// ExistsAdmin is not observed by the command, so OnAdminExistsChanged raises
        /// CanExecuteChanged by hand when it flips.
        /// </summary>
        private bool CanExecuteChangeUserCommand()
        {
            return !IsBusy && UserProvider.ExistsAdmin;
        }

        public DelegateCommand<IMenuItem> OpenPageCommand => openPageCommand ??
            (openPageCommand = new DelegateCommand<IMenuItem>(ExecuteOpenPageCommand, CanExecuteOpenPageCommand)
            .ObservesProperty(() => IsBusy));

        private async void ExecuteOpenPageCommand(IMenuItem selectedMainMenuItem)
        {
            using (DoWithBusyAction())
            {
                await TryExecute(async () =>
                {
                    // The menu is closed first, so it is already hidden while any discard or veto
                    // dialog from the navigation checks is shown.
                    IsMenuOpened = false;

                    await NavigateTo(selectedMainMenuItem);
                });
            }
        }

        private bool CanExecuteOpenPageCommand(IMenuItem selectedMainMenuItem)
        {
            return !IsBusy;
        }

        public DelegateCommand OpenCloseCompanyUnitsCommand => openCloseCompanyUnitsCommand ??
             (openCloseCompanyUnitsCommand = new DelegateCommand(ExecuteOpenCloseCompanyUnitsCommand, CanExecuteOpenCloseCompanyUnitsCommand)
             .ObservesProperty(() => IsBusy));

        /// <summary>
        /// Only flips the expanded state of the company unit list. TryExecute needs a task, so a
        /// completed one is returned.
        /// </summary>
        private async void ExecuteOpenCloseCompanyUnitsCommand()
        {
            using (DoWithBusyAction())
            {
                await TryExecute(() =>
                {
                    AreCompanyUnitsVisible = !AreCompanyUnitsVisible;

                    return Task.CompletedTask;
                });
            }
        }

        private bool CanExecuteOpenCloseCompanyUnitsCommand()
        {
            return !IsBusy;
        }

        public DelegateCommand CreateNewCompanyUnitCommand => createNewCompanyUnitCommand ??
            (createNewCompanyUnitCommand = new DelegateCommand(ExecuteCreateNewCompanyUnitCommand, CanExecuteCreateNewCompanyUnitCommand)
            .ObservesProperty(() => IsBusy));

        /// <summary>
        /// The active unit must close successfully before the selection page opens with InitPage on
        /// top. When the checks refuse the close, nothing navigates.
        /// </summary>
        private async void ExecuteCreateNewCompanyUnitCommand()
        {
            using (DoWithBusyAction())
            {
                await TryExecute(async () =>
                {
                    List<Page> pageNavigationStack = GetPageNavigationStack();

                    if (!await CloseCompanyUnit(pageNavigationStack))
                    {
                        return;
                    }

                    await NavigationService.NavigateToAsync("NavigationMenu/CompanyUnitSelectionPage/InitPage");
                });
            }
        }

        private bool CanExecuteCreateNewCompanyUnitCommand()
        {
            return !IsBusy;
        }

        public DelegateCommand<CompanyUnit> ChangeCompanyUnitCommand => changeCompanyUnitCommand ??
            (changeCompanyUnitCommand = new DelegateCommand<CompanyUnit>(ExecuteChangeCompanyUnitCommand, CanExecuteChangeCompanyUnitCommand)
            .ObservesProperty(() => IsBusy));

        /// <summary>
        /// Tapping the unit that is already active does nothing. Otherwise the active unit is
        /// closed and the chosen unit is handed to the selection page under the "SelectCompanyUnit"
        /// key.
        /// </summary>
        private async void ExecuteChangeCompanyUnitCommand(CompanyUnit companyUnit)
        {
            if (companyUnit.IsActive)
            {
                return;
            }

            using (DoWithBusyAction())
            {
                await TryExecute(async () =>
                {
                    List<Page> pageNavigationStack = GetPageNavigationStack();

                    if (!await CloseCompanyUnit(pageNavigationStack, companyUnit))
                    {
                        return;
                    }

                    NavigationParameters navigationParameters = new NavigationParameters
                    {
                        { "SelectCompanyUnit", companyUnit },
                    };

                    await NavigationService.NavigateToAsync("NavigationMenu/CompanyUnitSelectionPage", navigationParameters);
                });
            }
        }

        private bool CanExecuteChangeCompanyUnitCommand(CompanyUnit companyUnit)
        {
            return !IsBusy;
        }

        public DelegateCommand<CompanyUnit> DeleteCompanyUnitCommand => deleteCompanyUnitCommand ??
            (deleteCompanyUnitCommand = new DelegateCommand<CompanyUnit>(ExecuteDeleteCompanyUnitCommand, CanExecuteDeleteCompanyUnitCommand)
            .ObservesProperty(() => IsBusy));

        /// <summary>
        /// The active unit cannot be deleted from here. After the user confirms, the remover does
        /// the work. An error dialog appears only when the removal failed with an exception, so a
        /// failure without one stays silent. The grouped list is not changed in this method.
        /// </summary>
        private async void ExecuteDeleteCompanyUnitCommand(CompanyUnit companyUnit)
        {
            if (companyUnit.IsActive)
            {
                return;
            }

            using (DoWithBusyAction())
            {
                if (!await DependencyService.Get<IDialogService>()
                    .ShowDialogAsync(Strings.Warning, string.Format(Strings.CanDeleteCompany, companyUnit.NameAndCashBoxName), Strings.Yes, Strings.No))
                {
                    return;
                }

                RemoveCompanyResult removeCompanyResult = await ContainerProvider.Resolve<ICompanyUnitRemover>().RemoveCompanyUnit(companyUnit);

                if (!removeCompanyResult.Success && removeCompanyResult.Exception != null)
                {
                    await DependencyService.Get<IDialogService>()
                        .ShowDialogAsync(Strings.Error, Strings.CompanyUnitDeleteError, Strings.Ok);
                }
            }
        }

        private bool CanExecuteDeleteCompanyUnitCommand(CompanyUnit companyUnit)
        {
            return !IsBusy;
        }

        /// <returns> false if close is not allowed </returns>
        private async Task<bool> CloseCompanyUnit(List<Page> pageNavigationStack, CompanyUnit openedCompanyUnit = null)
        {
            IsMenuOpened = false;

            if (!await CheckIfNavigationIsEnabled(pageNavigationStack, null))
            {
                return false;
            }

            CompanyUnit activeCompanyUnit = ContainerProvider.Resolve<IActiveCompanyUnitCache>().ActiveCompanyUnit;
            // When no target unit is given (the create-new path), or the target has no MphUserId,
            // the flag is left as it is.
            if (openedCompanyUnit?.MphUserId != null && activeCompanyUnit.MphUserId == openedCompanyUnit.MphUserId)
            {
                // Skip whole MPO Logout during change of Company with same user
                ContainerProvider.Resolve<IMphLogoutService>().SkipFullLogout = true;
            }

            await ContainerProvider.Resolve<ICompanyUnitShutter>(CompanyCacheProvider.Settings.SyncType).CloseActiveCompanyUnit();

            AreCompanyUnitsVisible = false;

            return true;
        }

        /// <returns> false if navigation is cancelled </returns>
        private async Task<bool> CheckIfNavigationIsEnabled(List<Page> pageNavigationStack, Type targetPageType)
        {
            if (await CheckIfNavigationIsBlocked(pageNavigationStack))
            {
                return false;
            }

            if (CheckIfPageIsBusy(pageNavigationStack))
            {
                return false;
            }

            if (await CheckIfPageIsDirty(pageNavigationStack, targetPageType))
            {
                return false;
            }

            return true;
        }

        #endregion Commands

        #region Navigation

        /// <summary>
        /// The header and user name are set first, then the menu and unit list load asynchronously.
        /// Events are subscribed only after these awaits, so events raised during loading are not
        /// handled here.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            Company = CompanyCacheProvider.ActiveCompany;

            SetUserName();
            await SetMenuItems();

            List<CompanyUnit> companyUnits = await ContainerProvider.Resolve<ICompanyUnitService>().GetAll();
            CompanyUnitGroups = new CompanyUnitGroupCollection(companyUnits);

            SubscribeEvents();
        }

        private void SubscribeEvents()
        {
            if (areEventsSubscribed)
            {
                return;
            }

            // The string payload is ignored. The handler reads the current company and settings
            // itself to pick the page.
            startPackageUriSetEventToken = EventSystem.Subscribe<StartPackageUriSetEvent, string>(async (s) => await SetPageAfterAppIsStartedByPackage());
            companyOpenedEventToken = EventSystem.Subscribe<CompanyOpenedEvent>(OnCompanyOpened);
            companyClosedEventToken = EventSystem.Subscribe<CompanyClosedEvent>(OnCompanyClosed);
            companyNameChangedEventToken = EventSystem.Subscribe<CompanyNameChangedEvent>(OnCompanyNameChanged);
            adminExistsChangedEventToken = EventSystem.Subscribe<AdminExistsChangedEvent>(OnAdminExistsChanged);
            userIsAdminChangedToken = EventSystem.Subscribe<UserIsAdminChangedEvent>(OnUserIsAdminChanged);
            userNameChangedToken = EventSystem.Subscribe<UserNameChangedEvent>(OnUserNameChanged);
            mphUserNameChangedToken = EventSystem.Subscribe<MphUserNameChangedEvent, MphUser>(OnMphUserNameChanged);
            companyUnitDeletedEventToken = EventSystem.Subscribe<CompanyUnitDeletedEvent, Guid>(OnCompanyUnitDeleted);
            companyUnitCreatedEventToken = EventSystem.Subscribe<CompanyUnitCreatedEvent, CompanyUnit>(OnCompanyUnitCreated);
            companyUnitUpdatedEventToken = EventSystem.Subscribe<CompanyUnitUpdatedEvent, CompanyUnit>(OnCompanyUnitUpdated);

            areEventsSubscribed = true;
        }

        private void UnsubscribeEvents()
        {
            EventSystem.Unsubscribe<StartPackageUriSetEvent>(startPackageUriSetEventToken);
            EventSystem.Unsubscribe<CompanyOpenedEvent>(companyOpenedEventToken);
            EventSystem.Unsubscribe<CompanyClosedEvent>(companyClosedEventToken);
            EventSystem.Unsubscribe<CompanyNameChangedEvent>(companyNameChangedEventToken);
            EventSystem.Unsubscribe<AdminExistsChangedEvent>(adminExistsChangedEventToken);
            EventSystem.Unsubscribe<UserIsAdminChangedEvent>(userIsAdminChangedToken);
            EventSystem.Unsubscribe<UserNameChangedEvent>(userNameChangedToken);
            EventSystem.Unsubscribe<MphUserNameChangedEvent>(mphUserNameChangedToken);
            EventSystem.Unsubscribe<CompanyUnitDeletedEvent>(companyUnitDeletedEventToken);
            EventSystem.Unsubscribe<CompanyUnitCreatedEvent>(companyUnitCreatedEventToken);
            EventSystem.Unsubscribe<CompanyUnitUpdatedEvent>(companyUnitUpdatedEventToken);

            areEventsSubscribed = false;
        }

        /// <summary>
        /// All three unit handlers use null-conditional calls, so events that arrive before the
        /// groups are loaded are dropped.
        /// </summary>
        private void OnCompanyUnitUpdated(CompanyUnit updatedCompanyUnit)
        {
            CompanyUnitGroups?.UpdateUnit(updatedCompanyUnit);
        }

        private void OnCompanyUnitCreated(CompanyUnit newCompanyUnit)
        {
            CompanyUnitGroups?.InsertUnit(newCompanyUnit);
        }

        private void OnCompanyUnitDeleted(Guid deletedCompanyUnitGuid)
        {
            CompanyUnitGroups?.RemoveUnit(deletedCompanyUnitGuid);
        }

        private void OnUserNameChanged()
        {
            SetUserName();
        }

        /// <summary>
        /// Each group whose key carries the changed user's id gets the new full name. Groups for
        /// other users are untouched.
        /// </summary>
        private void OnMphUserNameChanged(MphUser mphUser)
        {
            CompanyUnitGroups?
                .Where(group => group.Key.MphUserId == mphUser.Id)
                .ForEach(group => group.Key.MphUserFullName = mphUser.FullName);
        }

        /// <summary>
        /// Reassigning Company re-raises the icon notifications, so the menu and user icons switch
        /// between admin and normal images.
        /// </summary>
        private void OnUserIsAdminChanged()
        {
            Company = CompanyCacheProvider.ActiveCompany;
            SetUserName();
        }

        /// <summary>
        /// Makes ChangeUserCommand re-query CanExecuteChangeUserCommand, which reads ExistsAdmin.
        /// </summary>
        private void OnAdminExistsChanged()
        {
            ChangeUserCommand.RaiseCanExecuteChanged();
        }

        private void OnCompanyNameChanged()
        {
            Company = CompanyCacheProvider.ActiveCompany;
        }

        /// <summary>
        /// Event handlers call this from whatever thread raised the event, so the lookup and
        /// assignment are queued to the main thread. The method returns before UserName is set.
        /// </summary>
        private void SetUserName()
        {
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                UserName = await GetUserName();
            });
        }

        /// <summary>
        /// Detaches every event handler so this view model stops reacting after the page is
        /// destroyed.
        /// </summary>
        public override void Destroy()
        {
            base.Destroy();

            UnsubscribeEvents();
        }

        #endregion Navigation

        #region Helpers

        /// <summary>
        /// The label is empty when no settings are cached, for example when no company is open.
        /// With the MPohoda sync type it is the account name; otherwise it is a generic admin or
        /// user label.
        /// </summary>
        private async Task<string> GetUserName()
        {
            Settings settings = CompanyCacheProvider.Settings;
            if (settings == null)
            {
                return string.Empty;
            }

            if (settings.SyncType == SyncTypeEnum.MPohoda)
            {
                return await GetMphUserName();
            }

            return UserProvider.IsAdmin ? Strings.Admin : Strings.User;
        }

        /// <summary>
        /// Fallback chain: the current user's full name, then the user name stored in secure
        /// credentials for the active unit, then the generic user label.
        /// </summary>
        private async Task<string> GetMphUserName()
        {
            string currentUserName = MphUserProvider.CurrentUser?.FullName;

            if (!string.IsNullOrEmpty(currentUserName))
            {
                return currentUserName;
            }

            MphServerCredentials mphServerCredentials = await ContainerProvider.Resolve<ISecureStorageService>()
                .LoadMphServerCredentialsAsync(ContainerProvider.Resolve<IActiveCompanyUnitCache>().ActiveCompanyUnit.Id);

            if (mphServerCredentials != null)
            {
                return mphServerCredentials.UserName;
            }

            return Strings.User;
        }

        // Navigates to Main Menu Item Type - same as type of page
        private async Task NavigateTo(IMenuItem mainMenuItem)
        {
            if (mainMenuItem == null)
            {
                return;
            }

            Type menuItemType = mainMenuItem.TargetType;
            await NavigateTo(menuItemType);
        }

        /// <summary>
        /// Selecting the page that is already current does nothing. The enable checks run before
        /// the LockPage and LoginPage branches, so unsaved changes are handled even for those
        /// targets. LockPage opens only when a PIN is set; otherwise a notification is shown.
        /// </summary>
        public async Task NavigateTo(Type menuItemType)
        {
            if (NavigationMenu?.CurrentPage != null && IsPageTypeEqualsToMenuItemType(menuItemType, NavigationMenu.CurrentPage))
            {
                return;
            }

            List<Page> pageNavigationStack = GetPageNavigationStack();

            if (!await CheckIfNavigationIsEnabled(pageNavigationStack, menuItemType))
            {
                return;
            }

            // "/LockPage" is an absolute route, so the lock page replaces the navigation root
            // instead of being pushed under NavigationMenu.
            if (menuItemType == typeof(LockPage))
            {
                if (IfPinIsNotSet())
                {
                    DependencyService.Get<IDialogService>().ShowNotification(Strings.PinNoExist);
                }
                else
                {
                    await NavigationService.NavigateToAsync("/LockPage");
                }

                return;
            }

            if (menuItemType == typeof(LoginPage))
            {
                await App.OpenLoginPage();
                return;
            }

            await NavigateTo(menuItemType, pageNavigationStack);
        }

        /// <summary>
        /// If the target is already on the stack, pages above it are popped one at a time through
        /// each page's own NavigationService. Example: with [CashBoxPage, ProductsPage,
        /// AddProductPage] and target ProductsPage, i=2 pops AddProductPage and i=1 matches and
        /// stops. Index 0 is never popped. Otherwise a new page named after the type is pushed.
        /// </summary>
        private async Task NavigateTo(Type menuItemType, List<Page> pageNavigationStack, NavigationParameters navigationParameters = null)
        {
            if (pageNavigationStack.Any(page => IsPageTypeEqualsToMenuItemType(menuItemType, page)))
            {
                // "Go back"
                List<IViewModelWithNavigationService> viewModelNavigationStack = GetViewModelNavigationStack(pageNavigationStack);

                // The view model list lines up index for index with the page list only because
                // GetViewModelNavigationStack throws instead of skipping a page.
                for (int i = (viewModelNavigationStack.Count - 1); i > 0; i--)
                {
                    if (IsPageTypeEqualsToMenuItemType(menuItemType, pageNavigationStack[i]))
                    {
                        break;
                    }

                    await viewModelNavigationStack[i].NavigationService.NavigateBackAsync(null, null, false);
                }
            }
            else
            {
                // Navigate To
                await NavigationService.NavigateToAsync($"NavigationMenu/{menuItemType.Name}", navigationParameters);
            }
        }

        private bool IfPinIsNotSet()
        {
            return string.IsNullOrEmpty(CompanyCacheProvider.Settings.Pin);
        }

        /// <summary>
        /// Exact type equality: a page whose class derives from the target type does not count as a
        /// match.
        /// </summary>
        private bool IsPageTypeEqualsToMenuItemType(Type menuItemType, Page page)
        {
            return page.GetType() == menuItemType;
        }

        /// <summary>
        /// With no active company, the app goes to the page the init provider chooses. With package
        /// sync it goes to synchronization. Any other sync type deletes the start package URI,
        /// tells the user and falls back to CashBoxPage.
        /// </summary>
        private async Task SetPageAfterAppIsStartedByPackage()
        {
            if (CompanyCacheProvider.ActiveCompany == null)
            {
                await NavigateTo(ContainerProvider.Resolve<IInitPageProvider>().GetInitPageType());
                return;
            }

            if (CompanyCacheProvider.Settings.SyncType == SyncTypeEnum.Package)
            {
                await NavigateTo(typeof(SynchronizationPage));
                return;
            }

            DependencyService.Get<IPackageService>().DeleteStartPackageUri();
            await ShowNotPackageSyncSet();
            await NavigateTo(typeof(CashBoxPage));
        }

        private async void OnCompanyOpened()
        {
            await OnCompanyChanged();
        }

        private async void OnCompanyClosed()
        {
            await OnCompanyChanged();
        }

        /// <summary>
        /// Shared by open and close. It refreshes the header, the user label and the whole menu,
        /// since the menu collection depends on the active company's sync type.
        /// </summary>
        private async Task OnCompanyChanged()
        {
            Company = CompanyCacheProvider.ActiveCompany;

            RaisePropertyChanged(nameof(UserIcon));
            SetUserName();
            await SetMenuItems();
        }

        // Checks IConfirmNavigationAsync of all open pages defined by PageNavigationStack List
        private async Task<bool> CheckIfNavigationIsBlocked(List<Page> navigationStack)
        {
            foreach (Page page in navigationStack)
            {
                if (page.BindingContext is IConfirmNavigationAsync canExitPage)
                {
                    if (!await canExitPage.CanNavigateAsync(null))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// True when any page on the stack reports its form as busy. Any busy page blocks menu
        /// navigation.
        /// </summary>
        private bool CheckIfPageIsBusy(List<Page> navigationStack)
        {
            foreach (Page page in navigationStack)
            {
                if (page.BindingContext is IBusyFlagSupport pageIsBusy && pageIsBusy.IsFormBusy)
                {
                    return true;
                }
            }

            return false;
        }

        // Checks of IDirtyFlagSupport and then confirms them
        private async Task<bool> CheckIfPageIsDirty(List<Page> navigationStack, Type targetType)
        {
            var dirtyFlagSupports = new List<IDirtyFlagSupport>();

            int pageIndexOffset = -1;

            Page page = navigationStack.FirstOrDefault(i => i.GetType().FullName == targetType?.FullName);
            if (page != null)
            {
                pageIndexOffset = navigationStack.IndexOf(page);
            }

            // Reversed: Closes dirty pages in order: AddProductPage, ProductsPage, CashBoxPage
            for (int i = (navigationStack.Count - 1); i > pageIndexOffset; i--)
            {
                if (navigationStack[i].BindingContext is IDirtyFlagSupport pageIsDirty && pageIsDirty.IsFormDirty)
                {
                    dirtyFlagSupports.Add(pageIsDirty);
                }
            }

            // The dialog shows only the warning text of the first collected page, which is the
            // topmost dirty one, because the list was filled from the top down.
            if (dirtyFlagSupports.Any())
            {
                // When locking with a dirty CashBoxPage, the document items are stored and the
                // method returns false. Navigation to LockPage then goes ahead with no discard
                // dialog.
                if (targetType == typeof(LockPage))
                {
                    if (await CheckForAppLockingWithUnfinishedDocument(dirtyFlagSupports))
                    {
                        return false;
                    }
                }

                bool isConfirmed = await DependencyService.Get<IDialogService>()
                    .ShowDialogAsync(Strings.DiscardChanges, dirtyFlagSupports.First().ExistingChangesWarning, Strings.Ok, Strings.Cancel);

                if (!isConfirmed)
                {
                    return true;
                }

                // Pages are processed from the top down. A page that refuses cancels navigation,
                // but pages handled before it have already run OnMenuClicked.
                foreach (IDirtyFlagSupport dirtyFlagSupport in dirtyFlagSupports)
                {
                    isConfirmed = await dirtyFlagSupport.IsExitAllowedCheck();

                    await dirtyFlagSupport.DoAfterIsExitAllowedChecked(isConfirmed);

                    if (!isConfirmed)
                    {
                        return true;
                    }

                    await dirtyFlagSupport.OnMenuClicked();
                }
            }

            return false;
        }

        /// <summary>
        /// Only a dirty CashBoxPageViewModel triggers this. Item selection is cleared and the items
        /// are serialized to JSON under the "DocumentItems" application property. Without that view
        /// model it returns false, and the usual discard dialog follows.
        /// </summary>
        private async Task<bool> CheckForAppLockingWithUnfinishedDocument(IEnumerable<IDirtyFlagSupport> dirtyFlagSupports)
        {
            IDirtyFlagSupport cashBoxPageViewModel = dirtyFlagSupports.FirstOrDefault(i => i is CashBoxPageViewModel);

            if (cashBoxPageViewModel != null)
            {
                var viewModel = (CashBoxPageViewModel)cashBoxPageViewModel;
                viewModel.Document.Items.ForEach(i => i.IsSelected = false);

                await ApplicationProperty.SavePropertyValueAsync("DocumentItems", JsonConvert.SerializeObject(viewModel.Document.Items));

                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns an empty list while NavigationMenu or its navigation is not available, so the
        /// checks then let navigation pass. ToList takes a snapshot, so pops during the back loop
        /// do not change the list being indexed.
        /// </summary>
        private List<Page> GetPageNavigationStack()
        {
            var pageNavigationStack = new List<Page>();
            if (NavigationMenu?.Navigation?.NavigationStack != null)
            {
                pageNavigationStack = NavigationMenu.Navigation.NavigationStack.ToList();
            }

            return pageNavigationStack;
        }

        /// <summary>
        /// Throws for any page whose binding context lacks IViewModelWithNavigationService. That
        /// keeps each result index equal to its page index, which the back loop needs.
        /// </summary>
        private List<IViewModelWithNavigationService> GetViewModelNavigationStack(List<Page> pageNavigationStack)
        {
            var viewModelNavigationStack = new List<IViewModelWithNavigationService>();

            foreach (Page page in pageNavigationStack)
            {
                object bindingContext = page.BindingContext;

                if (bindingContext is IViewModelWithNavigationService viewModel)
                {
                    viewModelNavigationStack.Add(viewModel);
                }
                else
                {
                    throw new Exception($"{bindingContext.GetType().FullName} does not implement {nameof(IViewModelWithNavigationService)}");
                }
            }

            return viewModelNavigationStack;
        }

        private async Task ShowNotPackageSyncSet()
        {
            await DependencyService.Get<IDialogService>()
                .ShowDialogAsync(Strings.Notification, $"{Strings.PackageSyncNotSet} {Strings.DeleteAppDataInSettings}", Strings.Ok);
        }

        // Main Menu Item Sections
        private async Task SetMenuItems()
        {
            if (MenuItems != null)
            {
                MenuItems.Finalize();

                try
                {
                    MenuItems.Clear();
                }
                catch (ArgumentOutOfRangeException)
                {
                    // Catch while IOS ListView is scrolling
                }

                if (Xamarin.Essentials.DeviceInfo.Platform == DevicePlatform.iOS)
                {
                    // Wait until ListView is no longer touching - Freeze is gone
                    await Task.Delay(1000);
                }
            }

            // The provider is resolved by the current sync type. When no settings are cached, the
            // key passed is null.
            MenuItems = ContainerProvider.Resolve<IMenuCollectionProvider>(CompanyCacheProvider.Settings?.SyncType)
                .GetMenuItemCollection();
        }

        #endregion Helpers
    }
}
