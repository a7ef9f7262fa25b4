using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Navigation;
using ralsaLio.Api.Services;
using ralsaLio.Constants;
using ralsaLio.Models;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase;
using ralsaLio.Resources;
using ralsaLio.Services;
using ralsaLio.Utils;
using ralsaLio.ViewModels.BaseViewModels;
using ralsaLio.ViewModels.SettingsPage.Tabs;
using ralsaLio.ViewModels.SettingsPage.Tabs.TabProvider;
using Xamarin.Forms;

namespace ralsaLio.ViewModels.SettingsPage
{
    /// <summary>
    /// Parent of the settings tabs. All tabs edit one copy of the active company's settings, which
    /// is written to the database only when every tab has validated it.
    /// </summary>
    public class SettingsPageViewModel : EditablePageWithTabsViewModelBase<EditableViewModelBase>, ICurrentPageSupportViewModel
    {
        private Settings settings;
        private SettingsInvalidValue settingsInvalidValue;
        private Page currentPage;
        private ViewModelBase currentViewModel;
        private bool areFormsInitialized;
        private SettingsRepository settingsRepository;

        private SettingsRepository SettingsRepository => settingsRepository ??= ContainerProvider.Resolve<SettingsRepository>();

        private IEnumerable<SettingsTabPageViewModelBase> SettingsTabs => TabPageCollection.OfType<SettingsTabPageViewModelBase>();

        protected override string ViewModelSavedMessage => Strings.SettingsWasSaved;

        /// <summary>
        /// A copy of the active company as well: the tabs compare their edits with the cached one
        /// and write the company themselves.
        /// </summary>
        public Company Company { get; }

        /// <summary>
        /// A copy of the cached settings, so edits reach the rest of the app only after a save.
        /// </summary>
        public Settings Settings
        {
            get => settings;
            private set
            {
                if (settings != null)
                {
                    settings.PropertyChanged -= OnSettingsPropertyChanged;
                }

                settings = value;
                settings.PropertyChanged += OnSettingsPropertyChanged;
                RaisePropertyChanged();
            }
        }

        public bool IsEditable => !ContainerProvider.Resolve<IReadOnlyUserService>().IsReadOnlyUser;

        public SettingsInvalidValue SettingsInvalidValue
        {
            get => settingsInvalidValue;
            set
            {
                if (settingsInvalidValue == value)
                {
                    return;
                }

                settingsInvalidValue = value;
                RaisePropertyChanged();
            }
        }

        public Page CurrentPage
        {
            get => currentPage;
            set
            {
                if (currentPage == value)
                {
                    return;
                }

                currentPage = value;
                CurrentViewModel = currentPage?.BindingContext as ViewModelBase;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// The tab shown; a tab that reports an invalid value sets itself here so the page switches to it.
        /// </summary>
        public ViewModelBase CurrentViewModel
        {
            get => currentViewModel;
            set
            {
                if (currentViewModel == value)
                {
                    return;
                }

                currentViewModel = value;
                RaisePropertyChanged();
            }
        }

        public DelegateCommand SaveSettingsCommand => SaveViewModelStateCommand;

        public SettingsPageViewModel(INavigationService navigationService)
            : base(navigationService)
        {
            Company = JsonConvert.DeserializeObject<Company>(JsonConvert.SerializeObject(CompanyCacheProvider.ActiveCompany));
            Settings = CopyOfCachedSettings();
        }

        public override void InitializeTabPageCollection()
        {
            TabPageCollection.AddRange(ContainerProvider.Resolve<ISettingsTabViewModelsProvider>(Settings.SyncType).GetTabViewModels(this));
        }

        protected override async Task ExecuteInitializeViewModel()
        {
            await base.ExecuteInitializeViewModel();

            // The forms are filled once; later appearances, e.g. back from a picker, keep the edits.
            if (!areFormsInitialized)
            {
                areFormsInitialized = true;
                await InitializeForms();
            }
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            foreach (var tab in TabPageCollection)
            {
                tab.OnParentNavigatedTo(parameters);
            }
        }

        /// <summary>
        /// Drops unsaved edits: the settings are copied again from the cache and every tab refills its form.
        /// </summary>
        public async Task ResetForm()
        {
            Settings = CopyOfCachedSettings();
            await InitializeForms();
        }

        public override async Task ExecuteSaveViewModelState()
        {
            IsBusy = true;

            try
            {
                DependencyService.Get<IApplicationService>().DismissKeyboard();

                SettingsInvalidValue = SettingsInvalidValue.None;
                var message = new StringBuilder();
                foreach (var tab in SettingsTabs)
                {
                    tab.ValidateSettingsBeforeSave(message);
                }

                if (message.Length > 0)
                {
                    await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.ChangesCanNotBeSaved, message.ToString(), Strings.Ok);
                    return;
                }

                foreach (var tab in SettingsTabs)
                {
                    tab.PrepareSettingsBeforeSave();
                }

                SettingsRepository.Update(Settings);

                // The tabs store what lives outside the settings (passwords, credentials, the
                // company's operation) once the settings themselves are saved.
                foreach (var tab in TabPageCollection)
                {
                    await tab.ExecuteSaveViewModelState();
                }

                foreach (var tab in SettingsTabs)
                {
                    tab.FinishSaveSettings();
                }

                DependencyService.Get<IDialogService>().ShowNotification(ViewModelSavedMessage);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Besides the tabs' own state, the edited settings are compared with the saved ones after
        /// each tab has undone the edits that a save would not keep.
        /// </summary>
        public override bool IsFormDirty
        {
            get
            {
                if (base.IsFormDirty)
                {
                    return true;
                }

                var savedSettings = SettingsRepository.GetActiveCompanySettings();
                foreach (var tab in SettingsTabs)
                {
                    tab.CleanUnintendedSettingsChanges(savedSettings);
                }

                return !Settings.Equals(savedSettings);
            }
        }

        public override async Task<bool> IsExitAllowedCheck()
        {
            foreach (var tab in TabPageCollection)
            {
                if (!await tab.IsExitAllowedCheck())
                {
                    return false;
                }
            }

            return true;
        }

        protected override Task RestoreViewModelState() => ResetForm();

        protected override void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            base.OnPropertyChanged(args);

            foreach (var tab in TabPageCollection)
            {
                tab.OnParentPropertyChanged(args.PropertyName);
            }
        }

        private async void OnSettingsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            foreach (var tab in SettingsTabs.ToList())
            {
                await tab.OnSettingsPropertyChanged(e.PropertyName);
            }
        }

        private async Task InitializeForms()
        {
            foreach (var tab in SettingsTabs.ToList())
            {
                await tab.InitializeForm();
            }
        }

        /// <summary>
        /// A JSON round trip gives a deep copy of the cached settings.
        /// </summary>
        private static Settings CopyOfCachedSettings()
            => JsonConvert.DeserializeObject<Settings>(JsonConvert.SerializeObject(CompanyCacheProvider.Settings));
    }
}
