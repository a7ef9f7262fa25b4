/*
 * Keeps a working copy of the company settings that the printer, terminal and scanner tab view
 * models edit, and writes it back to the repository on save. The copy comes from a JSON round trip
 * of CompanyCacheProvider.Settings, so edits stay off the cache until saved, and IsFormDirty
 * compares the copy with the cache through Equals. A save first resets ValidationMessage and then
 * runs the base save; ProcessParentViewModelSave refuses to persist while that builder holds any
 * text. Restoring discards edits by copying from the cache again. The tab view models are created
 * lazily and get this view model as their parent.
 */
using System.ComponentModel;
using System.Text;
using System.Threading.Tasks;
using ralsaLio.ViewModels.BaseViewModels;
using ralsaLio.Utils;
using Newtonsoft.Json;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Commands;
using Xamarin.Forms;

using ralsaLio.AppCenter;
using ralsaLio.AppCenter.Params.Event;
using ralsaLio.Constants;
using ralsaLio.Controls;
using ralsaLio.Providers;
using ralsaLio.Events;
using ralsaLio.Models.Extensions;
using ralsaLio.Services;
using ralsaLio.Repositories.CompanyDatabase;
using ralsaLio.Api.Services;
using ralsaLio.ViewModels.Hardware.TabPages;
using ralsaLio.Resources;

namespace ralsaLio.ViewModels.Hardware
{
    public class HardwarePageViewModel : EditablePageWithTabsViewModelBase<EditableViewModelBase>
    {
        private Models.Settings settings;
        private SettingsRepository settingsRepository;

        /// <summary>
        /// Resolved from the container on first use and reused afterwards.
        /// </summary>
        private SettingsRepository SettingsRepository => settingsRepository ??= ContainerProvider.Resolve<SettingsRepository>();

        /// <summary>
        /// Set to true after the working copy is made, both in the constructor and on restore.
        /// </summary>
        public bool IsSettingsLoaded;

        public Models.Settings Settings
        {
            get => settings;
            set
            {
                settings = value;
                RaisePropertyChanged();
                // Replacing the whole settings object re-evaluates whether the terminal tab's test
                // command can run.
                HardwareTerminalTabPageViewModel.TestTerminalConnectionCommand.RaiseCanExecuteChanged();

                // Subscribing here lets IsTerminalUsed changes on the new object reach
                // OnSettingsPropertyChanged.
                if (settings != null)
                    settings.PropertyChanged += OnSettingsPropertyChanged;
            }
        }

        private HardwarePrinterTabPageViewModel hardwarePrinterTabPageViewModel;

        public HardwarePrinterTabPageViewModel HardwarePrinterTabPageViewModel => hardwarePrinterTabPageViewModel ??= new HardwarePrinterTabPageViewModel(this);

        private HardwareTerminalTabPageViewModel hardwareTerminalTabPageViewModel;

        public HardwareTerminalTabPageViewModel HardwareTerminalTabPageViewModel => hardwareTerminalTabPageViewModel ??= new HardwareTerminalTabPageViewModel(this);

        private HardwareScannerTabPageViewModel hardwareScannerTabPageViewModel;

        public HardwareScannerTabPageViewModel HardwareScannerTabPageViewModel => hardwareScannerTabPageViewModel ??= new HardwareScannerTabPageViewModel(this);

        public StringBuilder ValidationMessage { get; set; }

        private HardwareSettingsInvalidValue hardwareSettingsInvalidValue;

        public HardwareSettingsInvalidValue HardwareSettingsInvalidValue
        {
            get => hardwareSettingsInvalidValue;
            set
            {
                if (hardwareSettingsInvalidValue == value)
                    return;
                hardwareSettingsInvalidValue = value;
                RaisePropertyChanged();
            }
        }

        protected override string ViewModelSavedMessage => Strings.SettingsWasSaved;

        /// <summary>
        /// Dirty when the base or any tab reports changes, or when the working copy no longer
        /// equals the cached settings.
        /// </summary>
        public override bool IsFormDirty => base.IsFormDirty || !Settings.Equals(CompanyCacheProvider.Settings);

        public HardwarePageViewModel(INavigationService navigationService) : base(navigationService)
        {
            SetSettingsFromCache();
        }

        private void SetSettingsFromCache()
        {
            // Serializing and deserializing produces a separate object, so changes made on the
            // page do not reach CompanyCacheProvider.Settings until ProcessParentViewModelSave;
            // IsFormDirty depends on this separation.
            Settings = JsonConvert.DeserializeObject<Models.Settings>(JsonConvert.SerializeObject(CompanyCacheProvider.Settings));
            IsSettingsLoaded = true;
        }

        private void OnSettingsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Matched by string, so this literal must stay equal to the property name; only this
            // property affects the terminal tab's command and editability.
            if (e.PropertyName == "IsTerminalUsed")
            {
                HardwareTerminalTabPageViewModel.TestTerminalConnectionCommand.RaiseCanExecuteChanged();
                HardwareTerminalTabPageViewModel.RaiseIsTerminalEditablePropertyChanged();
            }
        }

        public override void InitializeTabPageCollection()
        {
            // Tabs are added in printer, terminal, scanner order.
            TabPageCollection.Add(HardwarePrinterTabPageViewModel);
            TabPageCollection.Add(HardwareTerminalTabPageViewModel);
            TabPageCollection.Add(HardwareScannerTabPageViewModel);
        }

        public override Task ExecuteSaveViewModelState()
        {
            // A fresh builder means text from an earlier failed attempt cannot block this one.
            ValidationMessage = new StringBuilder();
            return base.ExecuteSaveViewModelState();
        }

        protected override bool CanExecuteSaveViewModelState()
        {
            // Read-only users can never save, whatever the base class decides.
            if (ContainerProvider.Resolve<IReadOnlyUserService>().IsReadOnlyUser)
                return false;

            return base.CanExecuteSaveViewModelState();
        }

        protected override async Task<bool> ProcessParentViewModelSave()
        {
            // Any collected text stops the save: the dialog shows all of it and false is returned,
            // so the repository is not updated.
            if (ValidationMessage.Length > 0)
            {
                await DependencyService.Get<IDialogService>().ShowDialogAsync(
                    Strings.ChangesCanNotBeSaved,
                    ValidationMessage.ToString(),
                    Strings.Ok);

                return false;
            }

            SettingsRepository.Update(Settings);
            return true;
        }

        protected override Task RestoreViewModelState()
        {
            // Discards pending edits by copying from the cache again; the setter re-raises change
            // notification and command state.
            SetSettingsFromCache();
            return Task.CompletedTask;
        }
    }
}
