/*
 * Builds the side menu page: a blue header with a user icon, company name and user label, above a
 * MenuListView. The constructor reads the active company, sets the iOS menu icon from the admin
 * state, builds the content, and then subscribes to five EventSystem events. Their handlers keep
 * the header labels, the delayed-documents item title and the command's availability current.
 * Tapping any header element runs one shared command that may first ask to discard unsaved
 * settings changes and then toggles admin login. ClearInstance releases the five subscriptions
 * taken in the constructor.
 */
using ralsaLio.Api.Services;
using ralsaLio.Constants;
using ralsaLio.Controls;
using ralsaLio.Events;
using ralsaLio.Models;
using ralsaLio.Resources;
using ralsaLio.Services;
using ralsaLio.Utils;
using ralsaLio.ViewModels;
using Prism.Commands;
using Prism.Events;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace ralsaLio.Views
{
    public class MenuPage : ContentPage, IClearInstance
    {
        /// <summary>
        /// Used as the header's top padding on platforms other than iOS.
        /// </summary>
        public const int Spacing = 10;
        private MenuListView menu;
        /// <summary>
        /// Holds the CompanyNameChangedEvent subscription; ClearInstance passes it back with that
        /// same event type.
        /// </summary>
        private readonly SubscriptionToken synchronizationFinishedToken;
        private readonly SubscriptionToken delayedCountChangedToken;
        private readonly SubscriptionToken userNameChangedToken;
        private readonly SubscriptionToken userIsAdminChangedToken;
        private readonly SubscriptionToken adminExistsChangedToken;
        private Image userIcon;
        private Label companyLabel;
        private Label userLabel;
        private bool isPresented;
        private DelegateCommand changeUserCommand;

        private Company Company { get; set; }

        public MenuListView Menu
        {
            get { return this.menu; }
            set
            {
                // Assigning the current instance again returns early, so a menu still in use is
                // not cleared; a different value clears the old menu before it is replaced.
                if (this.menu == value)
                    return;

                this.menu?.ClearInstance();
                this.menu = value;
            }
        }

        public bool IsPresented
        {
            get => this.isPresented;
            set
            {
                // Raises the change notification only when the value actually changes, so setting
                // the same value twice notifies once.
                if (this.isPresented != value)
                {
                    this.isPresented = value;
                    this.OnPropertyChanged("IsPresented");
                }
            }
        }

        public MenuPage(bool isInitialization, bool isPresented)
        {
            // Company must be set before RenderMainMenu, because the header reads it for its texts
            // and visibility, and GetUserLabelText may reach Company.Id.
            this.Company = CompanyCacheProvider.ActiveCompany;
            this.AutomationId = "Menu";
            this.Title = "Menu";
            this.BackgroundColor = Color.White;
            // On iOS the icon reflects the admin state; other platforms get no icon image.
            this.IconImageSource = Device.RuntimePlatform == Device.iOS ? UserProvider.IsAdmin ? "MenuIconAdmin.png" : "MenuIcon.png" : null;
            this.IsPresented = isPresented;

            // Announces the icon just chosen so listeners can refresh the hamburger icon.
            EventSystem.Publish<HamburgerIconChangedEvent>();
            RenderMainMenu(isInitialization);

            // Subscriptions come after RenderMainMenu because every handler dereferences the
            // header controls or Menu, which exist only once the layout is built.
            this.synchronizationFinishedToken = EventSystem.Subscribe<CompanyNameChangedEvent>(OnCompanyNameChanged);
            this.delayedCountChangedToken = EventSystem.Subscribe<DelayedCountChangedEvent, int>(this.OnDelayedCountChanged);
            this.userIsAdminChangedToken = EventSystem.Subscribe<UserIsAdminChangedEvent>(OnUserIsAdminChanged);
            this.userNameChangedToken = EventSystem.Subscribe<UserNameChangedEvent>(OnUserNameChanged);
            this.adminExistsChangedToken = EventSystem.Subscribe<AdminExistsChangedEvent>(OnAdminExistsChanged);
        }

        private void RenderMainMenu(bool isInitialization)
        {
            // Goes through the Menu property, so any earlier menu instance is cleared first.
            this.Menu = new MenuListView(isInitialization);
            var layout = new StackLayout
            {
                Spacing = 0,
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            layout.Children.Add(this.GetMenuHeader());
            layout.Children.Add(this.Menu);

            this.Content = layout;
        }

        /// <summary>
        /// Created lazily once and shared by the icon and both labels. Its CanExecute result is
        /// re-checked only when OnAdminExistsChanged raises RaiseCanExecuteChanged.
        /// </summary>
        private DelegateCommand ChangeUserCommand => this.changeUserCommand ?? (this.changeUserCommand =
            new DelegateCommand(ExecuteChangeUserCommand, this.CanExecuteChangeUserCommand));

        private async void ExecuteChangeUserCommand()
        {
            SettingsPageViewModel viewModel = ViewModelHelpers.GetViewModelInstance<SettingsPageViewModel>(false);
            // When the settings view model has unsaved edits, the user must confirm before the
            // admin state changes.
            if (viewModel != null && viewModel.IsFormDirty)
            {
                // Choosing Cancel leaves both the form and the login state untouched.
                if (!await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.DiscardChanges, viewModel.ExistingChangesWarning, Strings.Ok, Strings.Cancel))
                    return;

                // Reset happens only after confirmation, so the edits are dropped before the login
                // state switches.
                viewModel.ResetForm();
            }

            // Toggles the mode: a regular user tries to log in as admin, and an admin tries to log
            // out.
            if (!UserProvider.IsAdmin)
                await UserProvider.TryLogInAdmin();
            else
                await UserProvider.TryLogOutAdmin();
        }

        /// <summary>
        /// With no settings loaded this yields false, so header taps do nothing until
        /// administration is secured.
        /// </summary>
        private bool CanExecuteChangeUserCommand() => CompanyCacheProvider.Settings?.AdministrationSecured ?? false;

        private void OnDelayedCountChanged(int count)
        {
            // Does nothing when the menu or its delayed-documents item is missing.
            if (this.Menu?.DelayedDocumentsItem == null)
                return;

            // For example, a count of 3 gives "<DelayedDocuments> (3)", while 0 or a negative
            // count shows the plain title.
            this.Menu.DelayedDocumentsItem.Title = count > 0 ? $"{Strings.DelayedDocuments} ({count.ToString()})" : Strings.DelayedDocuments;

            if (Device.RuntimePlatform != Device.iOS)
                return;

            // On iOS the source is set to null and back again so the list re-renders the changed
            // title; other platforms returned above.
            this.Menu.ItemsSource = null;
            this.Menu.ItemsSource = this.Menu.MenuInstance;
        }

        private void OnCompanyNameChanged()
        {
            Company = CompanyCacheProvider.ActiveCompany;
            // The chained assignment shows or hides the icon and both labels together, based on
            // whether an active company exists.
            this.userIcon.IsVisible = this.companyLabel.IsVisible = this.userLabel.IsVisible = this.Company != null;
            this.companyLabel.Text = Company != null ? this.Company.CompanyNameWithAffix : string.Empty;
        }

        /// <summary>
        /// Wrapped in BeginInvokeOnMainThread because it changes header controls and the page icon,
        /// then announces the new icon as the constructor does.
        /// </summary>
        private void OnUserIsAdminChanged() => Device.BeginInvokeOnMainThread(() =>
        {
            this.userIcon.Source = UserProvider.IsAdmin ? ImageConstants.UserAdmin : ImageConstants.User;
            this.userLabel.Text = GetUserLabelText();
            this.IconImageSource = Device.RuntimePlatform == Device.iOS ? UserProvider.IsAdmin ? "MenuIconAdmin.png" : "MenuIcon.png" : null;
            EventSystem.Publish<HamburgerIconChangedEvent>();
        });

        private void OnUserNameChanged() => this.userLabel.Text = this.GetUserLabelText();

        /// <summary>
        /// Makes command-bound taps re-query CanExecuteChangeUserCommand.
        /// </summary>
        private void OnAdminExistsChanged() => this.ChangeUserCommand.RaiseCanExecuteChanged();

        private Grid GetMenuHeader()
        {
            // Each header element gets its own TapGestureRecognizer, all bound to the same
            // ChangeUserCommand.
            this.userIcon = new Image
            {
                IsVisible = this.Company != null,
                Source = UserProvider.IsAdmin ? ImageConstants.UserAdmin : ImageConstants.User,
                WidthRequest = 60,
                GestureRecognizers = { new TapGestureRecognizer { Command = this.ChangeUserCommand } }
            };

            // The icon sits in column 0 and the labels in column 1, both with auto width in a
            // single auto-height row.
            this.userIcon.SetValue(Grid.RowProperty, 0);
            this.userIcon.SetValue(Grid.ColumnProperty, 0);

            this.companyLabel = new Label
            {
                TextColor = Color.White,
                Text = this.Company != null ? this.Company.CompanyNameWithAffix : string.Empty,
                FontAttributes = FontAttributes.Bold,
                VerticalTextAlignment = TextAlignment.Center,
                IsVisible = this.Company != null,
                MaxLines = 2,
                LineBreakMode = LineBreakMode.WordWrap,
                GestureRecognizers = { new TapGestureRecognizer { Command = this.ChangeUserCommand } }
            };

            this.userLabel = new Label
            {
                TextColor = Color.White,
                Text = this.GetUserLabelText(),
                VerticalTextAlignment = TextAlignment.Center,
                IsVisible = this.Company != null,
                FontSize = 12,
                LineBreakMode = LineBreakMode.WordWrap,
                GestureRecognizers = { new TapGestureRecognizer { Command = this.ChangeUserCommand } }
            };

            var labelsStackLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Children =
                {
                    this.companyLabel,
                    this.userLabel
                },
                Spacing = 0,
                Padding = new Thickness(10, 0, 0, 0)
            };

            labelsStackLayout.SetValue(Grid.RowProperty, 0);
            labelsStackLayout.SetValue(Grid.ColumnProperty, 1);

            return new Grid
            {
                Padding = new Thickness(0, Device.RuntimePlatform == Device.iOS ? 25 : Spacing, 15, 10),
                RowSpacing = 0,
                ColumnSpacing = 0,
                BackgroundColor = UIConstants.BlueColor,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Auto }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto }
                },
                Children =
                {
                    this.userIcon,
                    labelsStackLayout
                }
            };
        }

        /// <summary>
        /// Lets callers re-notify bindings of IconImageSource and re-announce the icon without
        /// changing it.
        /// </summary>
        public void RaiseIconPropertyChanged()
        {
            this.OnPropertyChanged("IconImageSource");
            EventSystem.Publish<HamburgerIconChangedEvent>();
        }

        /// <summary>
        /// Resolves the label in this order: for MPohoda sync, the current MPH user's full name;
        /// otherwise the stored server credentials' MPH user name; and finally the localized Admin
        /// or User string.
        /// </summary>
        public string GetUserLabelText()
        {
            Settings settings = CompanyCacheProvider.Settings;
            if (settings != null && settings.SyncType == SyncTypeEnum.MPohoda)
            {
                string mphUser = MphUserProvider.CurrentUser?.FullName;
                if (!string.IsNullOrEmpty(mphUser))
                    return mphUser;

                // Reads Company.Id, so this branch expects an active company; a credentials object
                // is returned even if its user name is empty.
                ServerCredentials credentials = DependencyService.Get<IApplicationService>().LoadServerCredentials(this.Company.Id);
                if (credentials != null)
                    return credentials.MphUserName;
            }

            return UserProvider.IsAdmin ? Strings.Admin : Strings.User;
        }

        public void ClearInstance()
        {
            // Each token is released with the same event type it was subscribed under in the
            // constructor.
            EventSystem.Unsubscribe<CompanyNameChangedEvent>(this.synchronizationFinishedToken);
            EventSystem.Unsubscribe<DelayedCountChangedEvent>(this.delayedCountChangedToken);
            EventSystem.Unsubscribe<UserIsAdminChangedEvent>(this.userIsAdminChangedToken);
            EventSystem.Unsubscribe<UserNameChangedEvent>(this.userNameChangedToken);
            EventSystem.Unsubscribe<AdminExistsChangedEvent>(this.adminExistsChangedToken);
        }

        public List<IClearInstance> ChildClearInstances { get; set; }
    }
}
