/*
 * Keeps the custom API URL settings hidden until a command has run ten times, acting as a hidden
 * unlock. Each run raises the counter; at the target the settings become visible and the command
 * disables itself. If the loaded settings already use a custom URL, the first read of
 * CustomApiUrlSettings moves the counter straight to the target, so the settings show without
 * tapping. Visibility depends on that first read having happened.
 */
using ralsaLio.Api.Services;
using ralsaLio.Models;
using ralsaLio.Providers;
using ralsaLio.Utils.Attributes;
using Prism.Commands;
using Prism.Mvvm;

namespace ralsaLio.ViewModels.Helpers
{
    [IocRegisterIncludingInterfacesAsMultiInstance]
    public class CustomApiUrlViewModelHelper : BindableBase, ICustomApiUrlViewModelHelper
    {
        /// <summary>
        /// For example, starting from 0, the tenth execution reaches 10, which makes the settings
        /// visible and disables the command.
        /// </summary>
        private const int CounterTargetValue = 10;
        
        private int counterToShowCustomApiUrlSettings;
        private CustomApiUrlSettings customApiUrlSettings;
        private DelegateCommand incrementCounterToShowCustomApiUrlSettingsCommand;

        public CustomApiUrlSettings CustomApiUrlSettings
        {
            get
            {
                if (customApiUrlSettings == null)
                {
                    // Fetched from the provider once and cached in the field.
                    customApiUrlSettings = ContainerProvider.Resolve<ICustomApiUrlSettingsProvider>().Settings;

                    if (customApiUrlSettings.IsCustomApiUrlUsed)
                        CounterToShowCustomApiUrlSettings = CounterTargetValue;
                }

                return customApiUrlSettings;
            }
        }

        private int CounterToShowCustomApiUrlSettings
        {
            get => counterToShowCustomApiUrlSettings;
            set
            {
                if (counterToShowCustomApiUrlSettings == value)
                    return;

                counterToShowCustomApiUrlSettings = value;
                RaisePropertyChanged();
                // Visibility is derived from the counter, so both notifications are needed.
                RaisePropertyChanged(nameof(IsCustomApiUrlSettingsVisible));
            }
        }

        public bool IsCustomApiUrlSettingsVisible => CounterToShowCustomApiUrlSettings >= CounterTargetValue;

        public DelegateCommand IncrementCounterToShowCustomApiUrlSettingsCommand =>
            incrementCounterToShowCustomApiUrlSettingsCommand ??= new DelegateCommand(
                ExecuteIncrementCounterToShowCustomApiUrlSettingsCommand,
                CanExecuteIncrementCounterToShowCustomApiUrlSettingsCommand)
                .ObservesProperty(() => CounterToShowCustomApiUrlSettings);

        private void ExecuteIncrementCounterToShowCustomApiUrlSettingsCommand()
        {
            CounterToShowCustomApiUrlSettings++;
        }

        private bool CanExecuteIncrementCounterToShowCustomApiUrlSettingsCommand()
        {
            return CounterToShowCustomApiUrlSettings < CounterTargetValue;
        }
    }
}
