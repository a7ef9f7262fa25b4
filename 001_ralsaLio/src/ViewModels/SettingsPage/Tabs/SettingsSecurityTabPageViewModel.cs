/*
 * Backs the settings page's security tab, which edits the PIN through the shared Settings object
 * and a ConfirmPin copy. Validation before save and the exit check apply the same two rules: a
 * mismatch when either PIN value is set but IsPinValid is false, and a missing PIN when the
 * startup PIN check is on. IsPinNeededBeforeExiting is set on load or by a navigation parameter.
 * While it is set, the form counts as dirty and the user cannot leave the tab until a save clears
 * it. Each failure is reported to the parent through SetSettingsInvalidValueIfDefault.
 */
using Prism.Events;
using Prism.Navigation;
using ralsaLio.Constants;
using ralsaLio.Resources;
using ralsaLio.Utils;
using ralsaLio.ViewModels.Attributes;
using ralsaLio.ViewModels.BaseViewModels;
using ralsaLio.Xml;
using System;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using ralsaLio.Services;
using System.Security.Cryptography;
using ralsaLio.SecureStorage;
using ralsaLio.Views.SettingsPage.Tabs;
using ralsaLio.Repositories;
using Velsara.Common.Extensions;

namespace ralsaLio.ViewModels.SettingsPage.Tabs
{
    [BindViewModelToView(typeof(SettingsSecurityTabPage))]
    public class SettingsSecurityTabPageViewModel
        : SettingsTabPageViewModelBase
    {
        /// <summary>
        /// Not computed here; the validation and exit checks read whatever value has been assigned
        /// to it.
        /// </summary>
        public bool IsPinValid { get; set; }

        private string confirmPin;
        public string ConfirmPin
        {
            get { return confirmPin; }
            set
            {
                if (confirmPin != value)
                {
                    confirmPin = value;
                    RaisePropertyChanged(nameof(ConfirmPin));
                }
            }
        }

        public bool IsPinNeededBeforeExiting { get; set; }

        public SettingsSecurityTabPageViewModel(SettingsPageViewModel parentViewModel)
           : base(parentViewModel)
        {
        }

        public override Task ExecuteSaveViewModelState()
        {
            return Task.CompletedTask;
        }

        public override async Task InitializeForm()
        {
            await base.InitializeForm();

            IsPinNeededBeforeExiting = Settings.IsNeededToFillPin();
            // The confirmation field opens filled with the stored PIN.
            ConfirmPin = Settings?.Pin;
        }

        public override void ValidateSettingsBeforeSave(StringBuilder message)
        {
            // When both PIN values are null the match check is skipped; if either is set,
            // IsPinValid decides. Example: with Pin null, ConfirmPin "1234", IsCheckPinAtStartup
            // true and IsPinValid false, both messages are added, but only PinMatch is recorded
            // because the first recorded value wins.
            if (Settings.Pin != null || ConfirmPin != null)
            {
                if (!IsPinValid)
                {
                    message.ExtendText(Strings.PinDoesNotMatch);
                    SetSettingsInvalidValueIfDefault(SettingsInvalidValue.PinMatch);
                }
            }

            if (string.IsNullOrEmpty(Settings.Pin) && Settings.IsCheckPinAtStartup)
            {
                message.ExtendText(Strings.PinMustBeFilled);
                SetSettingsInvalidValueIfDefault(SettingsInvalidValue.PinNullOrEmpty);
            }
        }

        public override void FinishSaveSettings()
        {
            base.FinishSaveSettings();

            // After a successful save the tab no longer holds the user on it.
            IsPinNeededBeforeExiting = false;
        }

        public override void OnParentPropertyChanged(string propertyName)
        {
            base.OnParentPropertyChanged(propertyName);

            // When the parent swaps in another Settings object, the confirmation is reset to that
            // object's PIN.
            if (propertyName == nameof(ParentViewModel.Settings))
            {
                ConfirmPin = Settings?.Pin;
            }
        }

        public override void OnParentNavigatedTo(INavigationParameters parameters)
        {
            base.OnParentNavigatedTo(parameters);

            if (parameters.ContainsKey("SettingsSecurityActionNeeded"))
            {
                // Only PinNullOrEmpty also locks the tab; any action is still recorded as the
                // parent's invalid value if none is set yet.
                var action = (SettingsInvalidValue)parameters["SettingsSecurityActionNeeded"];

                if (action == SettingsInvalidValue.PinNullOrEmpty)
                {
                    IsPinNeededBeforeExiting = true;
                }

                SetSettingsInvalidValueIfDefault(action);
            }
        }

        public override async Task<bool> IsExitAllowedCheck()
        {
            if (IsPinNeededBeforeExiting)
            {
                StringBuilder message = new StringBuilder();
                // Cleared first so that SetSettingsInvalidValueIfDefault, which keeps only the
                // first value, can record the result of this check.
                ParentViewModel.SettingsInvalidValue = SettingsInvalidValue.None;

                if (Settings.Pin != null || ConfirmPin != null)
                {
                    if (!IsPinValid)
                    {
                        message.ExtendText(Strings.PinDoesNotMatch);
                        SetSettingsInvalidValueIfDefault(SettingsInvalidValue.PinMatch);
                    }
                }

                if (string.IsNullOrEmpty(Settings.Pin) && Settings.IsCheckPinAtStartup)
                {
                    message.ExtendText(Strings.PinMustBeFilled);
                    SetSettingsInvalidValueIfDefault(SettingsInvalidValue.PinNullOrEmpty);
                }

                // Errors keep the user on the tab. With no errors, exit is still refused: the user
                // is told to fill the PIN, the parent form is reset and PinReset is recorded.
                if (message.Length > 0)
                {
                    await DependencyService.Get<IDialogService>()
                        .ShowDialogAsync(Strings.CanNotExitPage, message.ToString(), Strings.Ok);
                    return false;
                }
                else
                {
                    await DependencyService.Get<IDialogService>()
                        .ShowDialogAsync(Strings.CanNotExitPage, Strings.PinMustBeFilled, Strings.Ok);
                    await ParentViewModel.ResetForm();
                    SetSettingsInvalidValueIfDefault(SettingsInvalidValue.PinReset);

                    return false;
                }
            }
            return true;
        }

        public override bool IsFormDirty
        {
            get
            {
                if (base.IsFormDirty)
                {
                    return true;
                }

                // A pending PIN requirement counts as unsaved changes even if no field was edited.
                if (IsPinNeededBeforeExiting)
                {
                    return true;
                }

                return false;
            }
        }
    }
}
